/// <summary>
/// Outcome of intersecting the lower-left and upper-right mean rays: both means the same point,
/// intersected, not possible (a vertical ray), the same line (ERROR1), or parallel lines (ERROR2).
/// </summary>
public enum DMEAN_TRIAG_RESULT
{
    DMEAN_TRIAG_SAME,
    DMEAN_TRIAG_TRUE,
    DMEAN_TRIAG_FALSE,
    DMEAN_TRIAG_ERROR1,
    DMEAN_TRIAG_ERROR2
}
