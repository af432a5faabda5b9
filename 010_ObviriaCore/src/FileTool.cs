/*
 * Deletes a file, returning true only when it existed and its deletion raised no exception.
 */
using System.IO;

namespace Obviria.Core
{
	public static class FileTool
	{
		public static bool SafeDelete(string fileName)
		{
			if (!File.Exists(fileName))
				return false;

			try
			{
				File.Delete(fileName);
				return true;
			}
			catch { }

			return false;
		}
	}
}
