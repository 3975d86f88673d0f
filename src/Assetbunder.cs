/*
 * Builds incremental patch packages between two build folders and keeps the patch set chained, so
 * every older version can reach the newest one. Starting from a version number, it reads the first
 * manifest in the previous-release folder and the new-build folder, and asks the new manifest for
 * its entries that differ from the old one. It zips those files into a patch named after the
 * previous and current version, and saves a manifest beside the zip. It then folds every patch
 * that ended at the previous version into a longer patch that ends at the current one. Finally it
 * deletes the previous-release folder and renames the new build into its place.
 */
using System.Collections.Generic;
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using System;
using Util;

public class Assetbunder : MonoBehaviour
{
    // The folders: A the last release, B the new build, R the patches; settings of the tool.
    public static string PathA = @"D:\UnityProject\A\";
    public static string PathB = @"D:\UnityProject\B\";
    public static string PathR = @"D:\UnityProject\result\";
    private const string ZipPostfix = ".zip";
    private const string AssetPostfix = ".assetInfo";
    private string m_assetName;
    /// <summary>
    /// Version being built; every patch and manifest name is derived from it.
    /// </summary>
    private int m_currentVersion;
    // Use this for initialization
    private void Start()
    {
        // Version 3 produces the patch v2_3 and extends any patch ending at 2 up to 3.
        main(3);
    }

    private AssetMetaManifest Read(string path)
    {
        // Only the first matching manifest is used; with none, the method returns null.
        string[] files = Directory.GetFiles(path, "*" + AssetPostfix);
        if (files.Length > 0)
        {
            AssetMetaManifest asset = new AssetMetaManifest(files[0]);
            asset.Read(new MemoryStream(File.ReadAllBytes(files[0])));
            return asset;
        }
        return null;
    }

    private List<AssetMetaInfo> SubBA(AssetMetaManifest b, AssetMetaManifest a)
    {
        return b.Substract(a);
    }

    private string MakeName(int min, int max)
    {
        // For example, (2, 3) gives "v2_3"; Merge and ReadAndUpdates split this form on '_' to
        // recover both numbers.
        return "v" + min + "_"  + max ;
    }

    private AssetMetaManifest For(string path, List<AssetMetaInfo> subresult)
    {
        string name = MakeName(m_currentVersion - 1, m_currentVersion);
        // Each changed file is read from the given folder under its manifest name and stored in
        // the zip under that same name.
        FileStream fs = File.Create(PathR + name + ZipPostfix);
        using (ZipOutputStream zipoutput = new ZipOutputStream(fs)) {
            for (int i = 0; i < subresult.Count; i++) {
                byte[] bytes = File.ReadAllBytes(path + subresult[i].name);
                WriteZipEntry(zipoutput, subresult[i].name, bytes);
            }
            zipoutput.Flush();
        }
        fs.Close();
        AssetMetaManifest manifest = new AssetMetaManifest(name);
        manifest.hashs.AddRange(subresult);
        // The manifest is saved next to the zip under the same base name, so the two can be found
        // as a pair.
        PersistentAssetInfo(manifest);
        return manifest;
    }

    private void PersistentAssetInfo(AssetMetaManifest asset)
    {
        MemoryStream ms = new MemoryStream(Zip.dangers_4M, 0, Zip.dangers_4M.Length, true, true);

        asset.Write(ms);
        FileStream fs = File.OpenWrite(PathR+ asset.name + AssetPostfix);
        fs.Write(ms.GetBuffer(), 0, (int)ms.Position);
        fs.Close();
    }

    private void ReadAndUpdates(AssetMetaManifest manifest)
    {
        string[] otherManifesttSTR = Directory.GetFiles(PathR);
        for (int i = 0; i < otherManifesttSTR.Length; i++) {
            if (manifest.name != otherManifesttSTR[i] && otherManifesttSTR[i].Contains(AssetPostfix)) {
                string otherMainfestName = Path.GetFileNameWithoutExtension(otherManifesttSTR[i]);
                // A name such as "v1_2" splits into "v1" and "2". A manifest file whose name has
                // no '_' would make arr[1] throw.
                string[] arr = otherMainfestName.Split('_');
                string rightVersion = (m_currentVersion -1).ToString();

                // For version 3 only patches ending at 2 qualify, so the new "v2_3" itself is
                // skipped. After merging, the older pair is deleted because the longer patch
                // replaces it.
                if (arr[1] == rightVersion) {
                    AssetMetaManifest other = new AssetMetaManifest(otherMainfestName);
                    other.Read(new MemoryStream(File.ReadAllBytes(otherManifesttSTR[i])));
                    Merge(manifest, other);
                    File.Delete(PathR + otherMainfestName + ZipPostfix);
                    File.Delete(PathR + otherMainfestName + AssetPostfix);
                }

            }
        }
    }

    private void Merge(AssetMetaManifest update, AssetMetaManifest old)
    {
        string[] arr = old.name.Split('_');
        // "v1_2" with current version 3 gives arr[0] "v1", then 1, then "v1_3".
        string val = MakeName(int.Parse(arr[0].Substring(1)), m_currentVersion);
        AssetMetaManifest newManifiest = new AssetMetaManifest(val, old.hashs);
        List<string> dirty = new List<string>();
        for (int i = 0; i < update.hashs.Count; i++) {
            // Entries already in the old patch are overwritten in place and marked dirty, so their
            // stale bytes are left out when the old zip is copied. Entries not yet in it are
            // appended to the new manifest.
            int index = old.hashs.FindIndex(it => it.name == update.hashs[i].name);
            if (index >= 0) {
                old.hashs[index] = update.hashs[i];
                dirty.Add(old.hashs[index].name);
            }
            else {
                newManifiest.hashs.Add(update.hashs[i]);
            }
        }
        PersistentAssetInfo(newManifiest);


        FileStream fs = File.Create(PathR+ val + ZipPostfix);
        using (ZipOutputStream zipoutput = new ZipOutputStream(fs))
        {
            using (ZipInputStream zipoldInput = new ZipInputStream(new MemoryStream(File.ReadAllBytes(PathR + old.name + ZipPostfix))))
            {
                ZipEntry entry = null;
                while ((entry = zipoldInput.GetNextEntry()) != null)
                {
                    // Old zip entries are copied across unless they were superseded. Every updated
                    // file is then added again from the new-build folder.
                    if (!dirty.Contains(entry.Name))
                    {
                        byte[] bytes = new byte[entry.Size];
                        int offset = 0;
                        // Each entry is drained through the shared buffer in chunks, and the
                        // offset advances by the count each read returns.
                        while (zipoldInput.Available > 0)
                        {
                            int current = zipoldInput.Read(Zip.dangers_4M, 0, Zip.dangers_4M.Length);
                            Buffer.BlockCopy(Zip.dangers_4M, 0, bytes, offset, current);
                            offset += current;
                        }
                        WriteZipEntry(zipoutput, entry.Name, bytes);
                    }
                }
            }
            for (int i = 0; i < update.hashs.Count; i++)
            {
                byte[] bytes = File.ReadAllBytes(PathB + update.hashs[i].name);
                WriteZipEntry(zipoutput, update.hashs[i].name, bytes);
            }
            zipoutput.Flush();
        }
        fs.Close();
    }

    private static void WriteZipEntry(ZipOutputStream zipOutput, string name, byte[] bytes)
    {
        ZipEntry entry = new ZipEntry(name);
        // Each entry is stamped with the packaging time and its exact byte length.
        entry.DateTime = DateTime.Now;
        entry.Size = bytes.Length;
        zipOutput.PutNextEntry(entry);
        zipOutput.Write(bytes, 0, bytes.Length);
        zipOutput.CloseEntry();
    }

    private void DelA(string path)
    {
        if (Directory.Exists(path)) {

            string[] subs = Directory.GetDirectories(path);
            foreach (string it in subs) {
                Directory.Delete(it, true);
            }

            string[] fargments = Directory.GetFiles(path);
            foreach (string it in fargments)
            {
                File.Delete(it);
            }
            Directory.Delete(path);
        }
        else {
            Debug.LogError("path not exist");
        }
    }

    private void RenameOld2New(string oldName, string newName)
    {
        if (Directory.Exists(oldName)) {
            // Directory.Move fails if the target exists, so main must run DelA first.
            Directory.Move(oldName, newName);
        }
        else {
            Debug.LogError("path not exist");
        }
    }

    private void main(int version) {
        m_currentVersion = version;
        AssetMetaManifest a = Read(PathA);
        AssetMetaManifest b = Read(PathB);
        List<AssetMetaInfo> subresult = SubBA(b, a);
        AssetMetaManifest c = For(PathB, subresult);
        ReadAndUpdates(c);
        // The new build becomes the baseline that the next run compares against.
        DelA(PathA);
        RenameOld2New(PathB, PathA);
    }
}
