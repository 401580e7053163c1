/*
 * Keeps the Adjust app token as a compile-time string constant.
 */
namespace ZenvaNo.SaveTheDate
{
    public static class Config
    {
        public const string AdjustToken = "YOUR_ADJUST_APP_TOKEN";
    }
}
