/*
 * Reads an integer EXIF orientation value for the image at a path.
 */
namespace ZenvaNo.SaveTheDate
{
    public interface IExif
    {
        int GetOrientation(string path);
    }
}
