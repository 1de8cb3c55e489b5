// Stand-in for the post-processing renderer's camera behaviour: nothing is drawn here, so it is a
// plain MonoBehaviour that MapBuilderScript turns on or off.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
    }
}
