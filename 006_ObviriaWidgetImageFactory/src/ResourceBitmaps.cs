/*
 * Loads images embedded as manifest resources and memoizes them in two static dictionaries keyed
 * by resource name: one holds decoded GenBitmap objects and one holds GenImage wrappers built from
 * them. GetImage goes through Get, so an image request also fills the bitmap cache. Both lookups
 * run under the lock on _Cache and turn any load failure into a null return. Failures are not
 * cached, so a missing name is tried again on the next call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GenDrawing;
using System.Reflection;

namespace Obviria.WidgetImageFactory
{
	/// <summary>
	/// Helper to obtain bitmaps from embedded resources in dlls.
	/// </summary>
	public static class ResourceBitmaps
	{
		/// <summary>
		/// Keyed by name alone, so whichever assembly a name is first loaded from supplies that
		/// bitmap to every later caller, even one passing a different assembly.
		/// </summary>
		private static Dictionary<string, GenBitmap> _Cache = new Dictionary<string, GenBitmap>();
		private static Dictionary<string,GenImage> _CacheImage = new Dictionary<string,GenImage>();
        private static Assembly _Assembly = Assembly.GetExecutingAssembly();

        public static GenBitmap Get(string resourceName)
        {
            return Get(_Assembly, resourceName);
        }

        public static GenImage GetImage(string resourceName)
        {
            return GetImage(_Assembly, resourceName);
        }

		/// <summary>
		/// Load a GenBitmap from a resource
		/// </summary>
		/// <param name="resourceName"></param>
		/// <returns></returns>
		public static GenBitmap Get(Assembly assembly,string resourceName)
        {
			GenBitmap bitmap = null;

			lock (_Cache)
			{
				if (!_Cache.TryGetValue(resourceName, out bitmap))
				{
					try
					{
						// no, then create a bitmap for it
						bitmap = GetFromResources(assembly, resourceName);
						if (bitmap==null)
                            throw new Exception("Dude, this resource "+ resourceName + " cannot be found in assembly!");

                        _Cache[resourceName] = bitmap;
					}
					catch {}
				}
			}

			return bitmap;
		}

		public static GenImage GetImage(Assembly assembly,string resourceName)
		{
			GenImage image = null;

			// This is the same lock that Get takes. The nested Get call below re-enters it on the
			// same thread, which works because C# monitors are reentrant.
			lock (_Cache)
			{
				if (!_CacheImage.TryGetValue(resourceName, out image))
				{
					try
					{
						GenBitmap bitmap = Get(assembly,resourceName);
						if (bitmap == null)
							throw new Exception("Dude, this resource " + resourceName + " cannot be found in assembly!");
                        image = new GenImage(bitmap);
                        
                        if(image!=null)
							_CacheImage[resourceName] = image;
					}
					catch { }
				}
            }

			return image;
		}

        private static GenBitmap GetFromResources(Assembly assembly , string name)
        {
			// Manifest names are "<assembly name>.Resources.<name>", e.g.
			// "Obviria.WidgetImageFactory.Resources.wave.png" for "wave.png".
			string resourceName = assembly.GetName().Name + ".Resources." + name;
            // When the resource is absent the stream is null, the Seek below throws, and the catch
            // in Get turns that into a null result.
            Stream stream = assembly?.GetManifestResourceStream(resourceName);

			stream.Seek(0, SeekOrigin.Begin);

			return GenBitmap.FromStream(stream);
        }
    }
}
