// Stand-in for the 2D Pixel Perfect package's PixelPerfectCamera (UnityEngine.U2D): its settings as plain data.
namespace UnityEngine.U2D
{
    public class PixelPerfectCamera : MonoBehaviour
    {
    }
}
