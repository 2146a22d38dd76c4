using System.Collections.Generic;
using UnityEngine;

public static class G3TextureAnalysisUtil {
    public static Color32 ColorFromTextureByPixel(Texture2D texture, int x, int y) {
        if (texture == null) return new Color32();
        return texture.GetPixel(x, y);
    }

    /// <summary>
    /// The colour most of the texture's opaque pixels have; clear when it has none.
    /// </summary>
    public static Color32 MainColorFromTexture(Texture2D texture) {
        var counts = new Dictionary<Color, int>();
        if (texture == null) return new Color32();
        for (int x = 0; x < texture.width; x++) {
            for (int y = 0; y < texture.height; y++) {
                Color c = texture.GetPixel(x, y);
                if (c.a <= 0) continue;
                counts.TryGetValue(c, out int n);
                counts[c] = n + 1;
            }
        }
        Color best = Color.clear;
        int bestCount = 0;
        foreach (var pair in counts) {
            if (pair.Value > bestCount) {
                best = pair.Key;
                bestCount = pair.Value;
            }
        }
        return best;
    }
}
