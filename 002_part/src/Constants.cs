public static class Constants
{
    // A diagonal step over the grid is this many times a straight one.
    public const float GridOrthogonalDiagonalDistanceRate = 1.4142136f;
}
