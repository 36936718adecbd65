/*
 * Delegate signatures for loading assets and for converting between asset paths, GUIDs and
 * objects, so callers can supply these lookups.
 */
using UnityEngine;
using System;

public delegate UnityEngine.Object AssetLoaderDelegate(string path, Type type);

public delegate string GUIDFromPathDelegate(string path);

public delegate string GetAssetPathDelegate(UnityEngine.Object asset);

public delegate UnityEngine.Object LoadAssetDelegate(string path, Type type);

public delegate string PathFromGUIDDelegate(string guid);
