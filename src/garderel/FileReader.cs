/*
 * Reads a file from the app's persistent data folder, and returns the shared empty pooled array
 * when the file does not exist.
 */
using System.IO;
using UnityEngine;
using Util;

namespace garderel {
    public class FileReader {
        public static byte[] Load(string fileName) {
			string fullPath = Application.persistentDataPath + "/" + fileName;
            if (File.Exists(fullPath)) {
                return File.ReadAllBytes(fullPath);
            }

            return PoolByteArrayAlloc.Empty;
        }
    }

}
