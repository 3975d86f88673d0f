/*
 * Holds the file extensions appended to asset paths: each is empty in Resources mode (typeRes 3),
 * because Resources lookups omit extensions. Reading any field first runs GamePath's static
 * constructor, which sets typeRes.
 */
using UnityEngine;
using Util;
using XNode = Util.XMLNode;

public class EX
{
	public static readonly string PREFAB = GamePath.typeRes == 3 ? "" : ".prefab";
	public static readonly string MAT = GamePath.typeRes == 3 ? "" : ".mat";
	public static readonly string FBX = GamePath.typeRes == 3 ? "" : ".fbx";
	public static readonly string PNG = GamePath.typeRes == 3 ? "" : ".png";
	public static readonly string MP3 = GamePath.typeRes == 3 ? "" : ".mp3";
	public static readonly string SHADER = GamePath.typeRes == 3 ? "" : ".shader";
	public static readonly string TTF = GamePath.typeRes == 3 ? "" : ".ttf";
	public static readonly string FONTSETTINGS = GamePath.typeRes == 3 ? "" : ".fontsettings";
}
