/*
 * Pairs a Unity WWW request with an integer reference count.
 */
using UnityEngine;

public class WWWRef
{
    public WWW www = null;
    public int refCount = 0;
}
