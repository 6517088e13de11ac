/*
 * Removes its tip text and its own object as soon as it wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChannelController : MonoBehaviour
{
    public Text changeTip;

    private void Awake()
    {
        Destroy(changeTip.gameObject);
        Destroy(gameObject);
    }
}
