// Stand-in for Apple's MobileCoreServices framework: the uniform type identifiers of the image
// formats the app reads and writes.
namespace MobileCoreServices
{
	public static class UTType
	{
		public static readonly string PNG = "public.png";
		public static readonly string JPEG = "public.jpeg";
		public static readonly string GIF = "com.compuserve.gif";
		public static readonly string TIFF = "public.tiff";
		public static readonly string BMP = "com.microsoft.bmp";
		public static readonly string ICO = "com.microsoft.ico";
		public static readonly string JPEG2000 = "public.jpeg-2000";
	}
}
