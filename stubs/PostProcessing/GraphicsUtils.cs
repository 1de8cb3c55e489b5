// Stand-in for the post-processing library's graphics helpers: only Destroy, which destroys the
// object.
namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        public static void Destroy(Object obj)
        {
            Object.Destroy(obj);
        }
    }
}
