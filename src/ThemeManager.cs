/*
 * Sets every renderer in themeRenderers to one color of themeColors, chosen by season when
 * FirebaseController.DynamicThemeOn is set, otherwise the first color.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThemeManager : MonoBehaviour
{
    public static ThemeManager Instance { get; private set; }

    public List<Color> themeColors;
    public List<Renderer> themeRenderers;

    private void Awake()
    {
        Instance = this;
    }

    public void ChangeTheme()
    {
        // Season 1 gives index 0, and with 4 colors season 6 gives index 1.
        var index = FirebaseController.DynamicThemeOn ? (SeasonManager.CurrentSeason - 1) % themeColors.Count : 0;
        foreach (var themeRenderer in themeRenderers)
        {
            themeRenderer.material.color = themeColors[index];
        }
    }
}
