/*
 * Keeps two arrays in user defaults. Every change to the favourites rewrites the whole array and
 * then calls Synchronize.
 */
using System.Linq;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// The app's user defaults: the recent files list and the favourite folders of the file
	/// browser.
	/// </summary>
	public class PERSettings : NSUserDefaults
	{
		public static PERSettings SharedInstance { get; } = new PERSettings();

		public string RecentFilePathsArrayKey = "RecentFilePathsArray";
		string FavoriteFilePathsArrayKey = "FavoriteFilePathsArray";

		public void AddPERSettingVariablesIfNotExists()
		{
			foreach (var key in new[] { RecentFilePathsArrayKey, FavoriteFilePathsArrayKey })
			{
				// Existing values are left alone, so repeated calls keep what is already stored.
				if (ValueForKey(new NSString(key)) == null)
					SetValueForKey(new NSArray(), new NSString(key));
			}
			Synchronize();
		}

		public NSArray FavoriteFilePathsArray
		{
			get { return NSArray.FromNSObjects(ArrayForKey(FavoriteFilePathsArrayKey) ?? new NSObject[0]); }
		}

		public bool isFavorite(string path)
		{
			// Compares each entry's ToString with the path, exactly and case-sensitively.
			return FavoriteFilePathsArray.Any(favorite => favorite.ToString() == path);
		}

		public void addFavoritePath(string path)
		{
			// Checking first keeps each path at most once; a new path goes at the end.
			if (!isFavorite(path))
				setFavorites(FavoriteFilePathsArray.Append(new NSString(path)));
		}

		public void removeFavoritePath(string path)
		{
			// Drops every matching entry. A path that is not present still causes a rewrite, which
			// leaves the list unchanged.
			setFavorites(FavoriteFilePathsArray.Where(favorite => favorite.ToString() != path));
		}

		void setFavorites(System.Collections.Generic.IEnumerable<NSObject> favorites)
		{
			SetValueForKey(NSArray.FromNSObjects(favorites.ToArray()), new NSString(FavoriteFilePathsArrayKey));
			Synchronize();
		}
	}
}
