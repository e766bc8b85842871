using UnityEngine;

namespace GOLib.Common
{
    // Values set on an object in the editor for the scripts to read: a number, a flag, and objects that go
    // with it.
    public class Tag : MonoBehaviour
    {
        public int intValue;
        public bool boolValue;
        public Object[] UnityObjectValues = new Object[0];
    }
}
