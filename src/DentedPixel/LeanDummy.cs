/*
 * Declares an empty class that holds no state.
 */
namespace DentedPixel
{
    public class LeanDummy
    {
        public LeanDummy()
        {
        }
    }
}
