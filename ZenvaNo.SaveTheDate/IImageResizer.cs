/*
 * Resizes encoded image bytes to a width and height, given an orientation.
 */
namespace ZenvaNo.SaveTheDate
{
    public interface IImageResizer
    {
        byte[] ResizeImage(byte[] imageData, float width, float height, int orientation);
    }
}
