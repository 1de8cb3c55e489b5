// Stand-in for the post-processing controller: only its depth of field's focus distance, which
// FocusPuller reads and writes.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingController : MonoBehaviour
    {
        public class DepthOfField
        {
            public float focusDistance;
        }

        public DepthOfField depthOfField = new DepthOfField();
    }
}
