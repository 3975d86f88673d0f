/*
 * Component carrying per-object bookkeeping: a used flag, two strings and arbitrary user data.
 */
using UnityEngine;
using System;

public class _PoolMarker : MonoBehaviour
{
    public bool __used = false;
    public string __mark;
    public string __trace;
    public System.Object __userDefineData;
}
