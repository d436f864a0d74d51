using UnityEngine;

public static class LevelConstant
{
    public const int LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL = 3;
    public const int LEVEL_NBR_SQUARE_BY_BLOC_VERTICAL = 3;
    public const float SQUARE_UNIT_SIZE = 1f; // un carré = une unité monde (Grid place les blocs tous les 3)

    public static int LEVEL_NBR_BLOC_HORIZONTAL; // écrit par Level selon la largeur max des étages
}
