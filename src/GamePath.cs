/*
 * Loads the game's global settings into static fields shared across the program. The static
 * constructor runs on first use of the type and reads GamePath.xml from streaming assets. It sets
 * the platform name, version, packed version number, resource mode and notice URL. Parse must be
 * called afterwards with a settings XML root to fill the debug, manifest, asset, music and
 * download-error groups, and its path choices depend on the typeRes the constructor already set.
 * GetQuestion, GetBundlePath and StreamingAssetsReadSync build or read paths from these values.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Util;
using XNode = Util.XMLNode;

public class GamePath
{
	public class Asset
	{
		public struct Preload
		{
			public string shader;
			public string font;
			public string fxdp;
			public string uidp;
		}

		public struct GameObj
		{
			public string path;
			public string anim;
			public string model;
			public string material;
			public string texture;
		}

		public struct Scene
		{
			public string common;
			public string map;
		}

		public struct FX
		{
			public string battle;
			public string tex;
			public string ui;
			public string mat;
		}

		public struct UI
		{
			public string frame;
			public string panel;
			public string texture;
			public string atlas;
			public string[] sprites;
		}

		public GameObj pet;
		public GameObj weapon;
		public GameObj monster;

		public string alphabet;
		public string tower;

		public FX fx;
		public UI ui;
		public Scene scene;
		public string music;
		public Preload preload;
	}

	public class Music
	{
		public string login;
		public string main;
		public string combatWin;
		public string combatLose;
	}

	public class Manifest
	{
		public string cfg;
		public string art;
		public Language.MetaFile lsag;
	}

	public class Debug
	{
		public string logicURL;
		public string updateURL;
		public string crashURL;
		public string ttsURL;
		public string csjAdCode;

		public bool debugMode;
		public bool guide;

		public VM.CuaEntry.AssemblyType cua;
	}

	public class DownloadError
	{
		public string ReadError;
		public string CheckSumError;
		public string WriteError;
		public string InvalidClient;
	}

	// 资源保存类型
	public const int EditorAsset = 1;   // Editor的AssetDatabase中读取
	public const int UseBundle = 2;     // 和EditorAsset同一个级别, 从bundle中读取
	public const int UseResource = 3;   // 编译进Resource

	public static string name;
	public static string noticeURL;
	public static string version;
	public static int versionId;

	/// <summary>
	/// Holds EditorAsset, UseBundle or UseResource once GamePath.xml is read, and stays 0 if that
	/// read fails.
	/// </summary>
	public static int typeRes;
	public static Debug debug;
	public static Asset asset;
	public static Music music;
	public static Manifest manifest;
	public static DownloadError error;

	public static string GetQuestion(string question)
	{
		// In bundle mode every question shares the alphabet bundle; otherwise the path names a
		// per-question entry, e.g. alphabet "alpha" and question "Cat" give "alpha/cat".
		return typeRes == UseBundle ? asset.alphabet : asset.alphabet + "/" + question.ToLower();
	}

	public static string GetBundlePath(string assetPath)
	{
		// In the Windows or macOS editor the root is the persistent data folder, on players the
		// data folder; assetPath is appended with no separator, so it must carry its own leading
		// slash.
		return (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) ? Application.persistentDataPath + assetPath : Application.dataPath + assetPath;
	}

	public static byte[] StreamingAssetsReadSync(string path)
	{
		string assetPath = Application.streamingAssetsPath + "/" + path;
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			return File.ReadAllBytes(assetPath);
		}
		else
		{
			try
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					// On Android streaming assets live inside the package and are not readable
					// through File, so WWW is used; the empty loop blocks the calling thread until
					// the load completes.
					using (WWW www = new WWW(assetPath))
					{
						while (!www.isDone)
						{
						}
						return www.bytes;
					}
				}
				else
				{
					return File.ReadAllBytes(assetPath);
				}
			}
			catch (Exception ex)
			{
				Util.Logger.Instance.Error(ex.Message, ex);
			}
		}

		// Reached only after a logged failure on a player, so callers must handle null.
		return null;
	}

	static GamePath()
	{
		debug = new Debug();
		asset = new Asset();
		music = new Music();
		manifest = new Manifest();
		error = new DownloadError();

		// A failure anywhere below is only logged. Fields set before it keep their values and the
		// rest stay default, e.g. typeRes stays 0. A null byte array from the reader also lands
		// here, because GetString throws on null.
		try
		{
			byte[] bytes = StreamingAssetsReadSync("GamePath.xml");
			string content = UTF8Encoding.UTF8.GetString(bytes);

			XNode xnRoot = new XMLParser().Parse(content);

			XNode xnPlatform = xnRoot.SelectSingleNode("application/platform");
			name = xnPlatform.GetAttribute("current");
			version = xnPlatform.GetAttribute("version");

			Version ver = Version.Parse(version);
			versionId = (ver.Major << 24) + (ver.Minor << 16) + (ver.Build << 8) + ver.Revision;

			typeRes = int.Parse(xnPlatform.GetAttribute("typeRes"));

			// Reads the platform_<name> node chosen by the current attribute, and substitutes the
			// version string for ${version}.
			noticeURL = xnRoot.SelectSingleNode("application/platform_" + name).GetAttribute("notice").Replace("${version}", version);
		}
		catch (Exception ex)
		{
			Util.Logger.Instance.Error(ex.Message, ex);
		}
	}

	/// <summary>
	/// Fills the settings groups from root. bool.Parse and int.Parse throw on malformed debugMode,
	/// guide or langId values, leaving the groups partly filled.
	/// </summary>
	public static void Parse(XNode root)
	{
		XNode xnDebug = root.SelectSingleNode("debug");
		debug.logicURL = xnDebug.GetAttribute("url");
        debug.updateURL = xnDebug.GetAttribute("update");
        debug.crashURL = xnDebug.GetAttribute("crash");
        debug.ttsURL = xnDebug.GetAttribute("tts");
        debug.csjAdCode = xnDebug.GetAttribute("csjAd");

        debug.debugMode = bool.Parse(xnDebug.GetAttribute("debugMode"));
        debug.guide = bool.Parse(xnDebug.GetAttribute("guide"));

        int cua = 0;
        // A missing or non-numeric cua leaves 0, so the enum takes its zero value.
        int.TryParse(xnDebug.GetAttribute("cua"), out cua);
        debug.cua = (VM.CuaEntry.AssemblyType)cua;
        UnityEngine.Debug.Log("Cua Script Type : " + debug.cua);

		XNode xnManifest = root.SelectSingleNode("manifest");
		manifest.cfg = xnManifest.GetAttribute("cfg");
		manifest.art = xnManifest.GetAttribute("art");

		// The language metafile is taken from the first child of manifest, whatever that child's
		// name.
		XNode xnLSAG = xnManifest.GetChild(0);
		manifest.lsag = new Language.MetaFile();
		manifest.lsag.langId = int.Parse(xnLSAG.GetAttribute("langId"));
		manifest.lsag.file = xnLSAG.GetAttribute("file");
		manifest.lsag.path = xnLSAG.GetAttribute("path");

		XNode xnUI = root.SelectSingleNode("asset/ui");
		asset.ui.frame = xnUI.GetAttribute("frame");
        asset.ui.panel = xnUI.GetAttribute("panel");

		asset.pet = Convert(root, "asset/pet");
		asset.weapon = Convert(root, "asset/weapon");
		asset.monster = Convert(root, "asset/monster");

        asset.alphabet = root.SelectSingleNode("asset/alphabet").GetAttribute("ab");
        asset.tower = root.SelectSingleNode("asset/tower").GetAttribute("ab");

		XNode xnFX = root.SelectSingleNode("asset/fx");
		string resPrefab = xnFX.GetAttribute("prefab");
		string resMat = xnFX.GetAttribute("res");
		asset.fx = new Asset.FX();
		// In bundle mode all three effect groups resolve to the one prefab bundle. Otherwise each
		// is a subfolder, e.g. prefab "fx" gives "fx/battle", "fx/tex" and "fx/ui", and materials
		// come from res plus "/mat".
		asset.fx.battle = typeRes == UseBundle ? resPrefab : resPrefab+"/battle";
		asset.fx.tex = typeRes == UseBundle ? resPrefab : resPrefab+"/tex";
		asset.fx.ui = typeRes == UseBundle ? resPrefab : resPrefab+"/ui";
		asset.fx.mat = typeRes==UseBundle ? resMat : resMat+"/mat";

		XNode xnAssetUI = root.SelectSingleNode("asset/ui");
		asset.ui.frame = xnAssetUI.GetAttribute("frame");
        asset.ui.panel = xnAssetUI.GetAttribute("panel");
        asset.ui.texture = xnAssetUI.GetAttribute("texture");
        asset.ui.atlas = xnAssetUI.GetAttribute("atlas");
        // Split does no trimming, so "a, b" yields "a" and " b".
        asset.ui.sprites = xnAssetUI.GetAttribute("sprites").Split(',');

        XNode xnScene = root.SelectSingleNode("asset/scene");
		asset.scene.common = xnScene.GetAttribute("common");
		asset.scene.map = xnScene.GetAttribute("map");

		asset.music = root.SelectSingleNode("asset/music").GetAttribute("path");

		XNode xnPreload = root.SelectSingleNode("asset/preload");
		asset.preload.shader = xnPreload.GetAttribute("shader");
		asset.preload.font = xnPreload.GetAttribute("font");
		asset.preload.fxdp = xnPreload.GetAttribute("fxdp");
		asset.preload.uidp = xnPreload.GetAttribute("uidp");

		music.login = root.SelectSingleNode("music/login").GetAttribute("music");
		music.main = root.SelectSingleNode("music/main").GetAttribute("music");

		music.combatWin = root.SelectSingleNode("music/combatVictor").GetAttribute("music");
		music.combatLose = root.SelectSingleNode("music/combatDefeat").GetAttribute("music");

		// Download failure messages come from the text attribute of each node under download.
		error.ReadError = root.SelectSingleNode("download/ReadError").GetAttribute("text");
		error.CheckSumError = root.SelectSingleNode("download/CheckSumError").GetAttribute("text");
		error.WriteError = root.SelectSingleNode("download/WriteError").GetAttribute("text");
		error.InvalidClient = root.SelectSingleNode("download/InvalidClient").GetAttribute("text");
	}

	/// <summary>
	/// Reads the five shared attributes of a model-type node into a new struct returned by value,
	/// so pet, weapon and monster each hold separate copies.
	/// </summary>
	private static Asset.GameObj Convert(XNode root, string node)
	{
		XNode xnNode = root.SelectSingleNode(node);

		Asset.GameObj go = new Asset.GameObj();
		go.path = xnNode.GetAttribute("path");
		go.anim = xnNode.GetAttribute("anim");
		go.model = xnNode.GetAttribute("model");
		go.material = xnNode.GetAttribute("material");
		go.texture = xnNode.GetAttribute("texture");
		return go;
	}
}
