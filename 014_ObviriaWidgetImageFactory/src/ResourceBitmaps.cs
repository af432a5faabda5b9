/*
 * Loads embedded bitmap resources by name from an assembly and caches them. A second cache holds
 * the GenImage wrappers built from those bitmaps. Both caches are guarded by the lock on _Cache;
 * GetImage calls Get while holding that lock, which works because .NET monitors are reentrant.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GenDrawing;
using System;

namespace Obviria.WidgetImageFactory {
    public static class ResourceBitmaps {
        /// <summary>
        /// Keyed by resource name alone, so the first assembly a name is loaded from supplies it
        /// for all later calls.
        /// </summary>
        static Dictionary<string, GenBitmap> _Cache = new Dictionary<string, GenBitmap>();
        static Dictionary<string, GenImage> _CacheImage = new Dictionary<string, GenImage>();

        static Assembly _Assembly = System.Reflection.Assembly.GetExecutingAssembly();

        public static GenBitmap Get(string resourceName) {
            return Get(_Assembly, resourceName);
        }

        public static GenImage GetImage(string resourceName) {
            return GetImage(_Assembly, resourceName);
        }

        public static GenBitmap Get(Assembly assembly, string resourceName) {
            GenBitmap bitmap = null;
            // Any exception inside the try, including a missing resource, is swallowed. The method
            // then returns null and caches nothing, so the next call tries again.
            lock (_Cache) {
                bool bitmapInCache = _Cache.TryGetValue(resourceName, out bitmap);

                try {
                    if (bitmapInCache == false) {
                        bitmap = GetFromResources(assembly, resourceName);

                        if (bitmap == null) {
                            throw new Exception("Dude, this resource " + resourceName + " cannot be found in assembly!");
                        }

                        _Cache[resourceName] = bitmap;
                    }
                }
                catch {
                }
            }

            return bitmap;
        }

        public static GenImage GetImage(Assembly assembly, string resourceName) {
            GenImage bitmap = null;
            lock (_Cache) {
                bool bitmapInCache = _CacheImage.TryGetValue(resourceName, out bitmap);

                try {
                    if (bitmapInCache == false) {
                        GenBitmap findBitmap = Get(assembly, resourceName);

                        if (findBitmap == null) {
                            throw new Exception("Dude, this resource " + resourceName + " cannot be found in assembly!");
                        }

                        bitmap = new GenImage(findBitmap);
                        _CacheImage[resourceName] = bitmap;
                    }
                }
                catch {
                }
            }

            return bitmap;
        }

        private static GenBitmap GetFromResources(Assembly assembly, string name) {
            // The manifest name is the assembly's simple name plus ".Resources." plus the given
            // name, for example "MyLib.Resources.arrow.png".
            string resourceName = assembly.GetName().Name + ".Resources." + name;
            var manifestResourceStream = assembly.GetManifestResourceStream(resourceName);
            manifestResourceStream.Seek(0, SeekOrigin.Begin);

            return GenBitmap.FromStream(manifestResourceStream);
        }
    }
}
