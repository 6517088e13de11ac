/*
 * Header click handler that slides the widget's parent up or down over 0.3 s and switches the
 * controller's active state.
 */
using UnityEngine;
using DG.Tweening;

public class DiscordWidgetButtonMove : MonoBehaviour
{
    public bool movedUp;
    public Vector3 posDown = Vector3.zero;
    public Vector3 posUp = Vector3.zero;

    public void OnClick()
    {
        // Stops a slide still running so two tweens don't fight over the position.
        transform.parent.transform.DOKill();
        if (!movedUp)
        {
            transform.parent.transform.DOLocalMove(posUp, 0.3f);
            DiscordWidgetController.instance.isActive = true;
        }
        else
        {
            // Going down, the body stays visible until the slide finishes.
            transform.parent.transform.DOLocalMove(posDown, 0.3f).OnComplete(() => 
            {
                DiscordWidgetController.instance.isActive = false;
            });
        }

    }
}
