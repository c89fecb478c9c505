/*
 * Declares the crop aspect-ratio choices, Custom, Original and fixed ratios, and the portrait or
 * landscape crop orientation.
 */
namespace PhotoEraser.Mac
{
	public enum CropFormat
	{
		Custom = 0,
		Original = 1,
		Format1_1 = 2,
		Format3_2 = 3,
		Format4_3 = 4,
		Format5_4 = 5,
		Format7_5 = 6,
		Format16_9 = 7,
		Format2_3 = 8,
		Format3_4 = 9,
		Format4_5 = 10,
		Format5_7 = 11,
		Format9_16 = 12
	}

	public enum CropOrientation
	{
		Portrait = 0,
		Landscape = 1
	}
}
