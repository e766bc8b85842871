// Stand-in for Unity's image effect ColorCorrectionCurves: a camera's colour grading, switched on and off, drawing nothing.
using UnityEngine;

public class ColorCorrectionCurves : MonoBehaviour
{
}
