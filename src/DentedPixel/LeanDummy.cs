/*
 * Declares an empty public class with no members inside the DentedPixel namespace.
 */
namespace DentedPixel
{
    public class LeanDummy {

    }
}
