using Foundation;

namespace PhotoEraser.Mac
{
    [Register("PERHomeScreenController")]
    partial class PERHomeScreenController
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
