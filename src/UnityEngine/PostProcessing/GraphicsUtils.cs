namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        /// <summary>
        /// Null is skipped, so an already destroyed object can be passed again.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
                Object.Destroy(obj);
        }
    }
}
