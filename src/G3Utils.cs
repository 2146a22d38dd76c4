using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;

[System.Serializable]
public class TransformData {
    public Vector3 LocalPosition = Vector3.zero;
    public Vector3 LocalEulerRotation = Vector3.zero;
    public Vector3 LocalScale = Vector3.one;

    public TransformData() {}

    public TransformData(Transform transform) {
        LocalPosition = transform.localPosition;
        LocalEulerRotation = transform.localEulerAngles;
        LocalScale = transform.localScale;
    }

    public void ApplyTo(Transform transform) {
        transform.localPosition = LocalPosition;
        transform.localEulerAngles = LocalEulerRotation;
        transform.localScale = LocalScale;
    }
}

/// <summary>
/// f is computed only in the constructor, so changing g or h later leaves f stale until it is
/// reassigned.
/// </summary>
public class AStarNode {
    public Vector2Int   pos;    // position on the board
    public int          g;      // Real distance, how many tries to get there
    public float        h;      // estimated heuristic distance (at least), for Manhattan it would be x+y away
    public float        f;      // f(node) = g+h;
    public AStarNode    prev;   // parent on this path to the exit

    public AStarNode(Vector2Int pos, int g, float h) {
        this.pos    = pos;
        this.g      = g;
        this.h      = h;
        this.f      = g + h;
    }
}

public static class G3Utils
{
    public static readonly Vector2Int[] Cardinals = { Vector2Int.up, Vector2Int.down, Vector2Int.right, Vector2Int.left };    
    /// <summary>
    /// Returns up to num distinct items in random order; the input list is not reordered, and a num
    /// above the count is clamped.
    /// </summary>
    public static List<T> PickN<T>(List<T> candidates, int num) {
        List<T> candidateCopy = new List<T>(candidates);
        num = Mathf.Min(candidates.Count, num);
        
        // Each element gets one random key, so this ordering acts as a shuffle; a negative num
        // yields an empty list.
        return candidateCopy.OrderBy(_ => UnityEngine.Random.Range(0.0f, 1f)).Take(num).ToList();
    }
    
    /// <summary>
    /// Each of the four directions has equal chance; r == 0 keeps up.
    /// </summary>
    public static Vector2Int GetRandomCardinalDir() {
        Vector2Int pos = new Vector2Int(0, 1);
        int r = UnityEngine.Random.Range(0, 4);
        switch (r) {
            case 1: pos = new Vector2Int(0, -1); break;
            case 2: pos = new Vector2Int(1, 0); break;
            case 3: pos = new Vector2Int(-1, 0); break;
            default: break;
        }
        return pos;
    }
    /// <summary>
    /// Degrees: up 0, right 90, down 180, left -90. The zero vector gives 0, and x is tested first,
    /// so any negative x gives -90.
    /// </summary>
    public static float GetAngleFromDir(Vector2Int dir) {
        float angle = 0f;
        if (dir.x < 0) {
            angle = -90f;
        } else if (dir.y > 0) {
            angle = 0f;
        } else if (dir.x > 0) {
            angle = 90f;
        } else if (dir.y < 0) {
            angle = 180f;
        }
        return angle;
    }
    
    // Manhattan taxi dist
    public static int Manhattan (int x1, int y1, int x2, int y2) {
        // Example: (1,2) to (4,0) is 3 + 2 = 5 steps.
        return Mathf.Abs(x1 - x2) + Mathf.Abs(y1 - y2);
    }
    public static int Manhattan (Vector2Int p1, Vector2Int p2) {
        return Manhattan(p1.x, p1.y, p2.x, p2.y);
    }
    
    public static float Pythagorean(int x1, int y1, int x2, int y2) {
        // Straight-line distance, e.g. (0,0) to (3,4) is 5.
        return Mathf.Sqrt(Mathf.Pow(x1-x2,2) + Mathf.Pow(y1-y2,2));
    }
    public static float Pythagorean (Vector2Int p1, Vector2Int p2) {
        return Pythagorean(p1.x, p1.y, p2.x, p2.y);
    }
    
    internal static Quaternion GetSpriteQuaternionRotationFromDir(Vector2Int dir) {
        // The angle is applied about Vector3.back, e.g. right gives 90 degrees about -z.
        return Quaternion.AngleAxis(GetAngleFromDir(dir), Vector3.back);
    }
    
    /// <summary>
    /// Manhattan distance from dir to goal plus a small tie-breaker. The cross term is zero when
    /// current, dir and goal lie on one line, so collinear cells rank first among equal distances.
    /// Example: current (0,0), dir (1,1), goal (4,2) gives 4 + 0.001 * |(-4)(-1) - (-3)(-2)| =
    /// 4.002.
    /// </summary>
    public static float Heuristic(Vector2Int current, Vector2Int dir, Vector2Int goal) {
        int manhattan = Manhattan(dir, goal);
        int dx1 = current.x - goal.x;
        int dy1 = current.y - goal.y;
        int dx2 = dir.x - goal.x;
        int dy2 = dir.y - goal.y;
        int cross = Mathf.Abs(dx1*dy2 - dx2*dy1);
        return manhattan + 0.001f * cross;
    }
    
    /// <summary>
    /// Saves a Texture to a file. The Texture must be Texture2D or RenderTexture type, 
    /// otherwise the file will not be saved and the callback (if set) will be invoked immediately with false for success.
    /// </summary>
    /// <remarks>Supported formats: PNG, EXR, JPG and TGA.</remarks>
    /// <param name="source">Texture to take the pixel data from.</param>
    /// <param name="filePath">File path to write to.</param>
    /// <param name="width">Scale the source Texture to the desired width, default is -1 (do not scale).</param>
    /// <param name="height">Scale the source Texture to the desired height, default is -1 (do not scale).</param>
    /// <param name="fileFormat">File format based on the <see cref="SaveTextureFileFormat"/> enum. Supported formats: PNG, EXR, JPG, TGA.</param>
    /// <param name="jpgQuality">JPG quality between 1-100 with 1 being lowest quality and smallest filesize and 100 being highest quality and largest filesize. Ignored for other file formats.</param>
    /// <param name="asynchronous">Asynchronously saves the provided texture to file using AsyncGPUReadback, This may result in some visual hitching but can be useful when saving large textures.</param>
    /// <param name="done">Callback that is invoked once the encode has been successfully completed, file has been saved to file or an error has been encountered.
    /// Can be used to determine if the save was successful.</param>
    public static void SaveTextureToFile(Texture source, string filePath, int width, int height, SaveTextureFileFormat fileFormat = SaveTextureFileFormat.PNG, int jpgQuality = 95, bool asynchronous = true, Action<bool> done = null)
    {
        // ------------ parameter testing
        if (!(source is Texture2D || source is RenderTexture))
        {
            done?.Invoke(false);
            return;
        }
 
        // If either size is negative, both source sizes are used, so -1 on one axis also discards
        // the other.
        if (width < 0 || height < 0)
        {
            width = source.width;
            height = source.height;
        }
				
        //---------------------- copy texture into RenderTexture for reading && compression
        var resizeRT = RenderTexture.GetTemporary(width, height);
        // Blit scales the source to the requested size.
        Graphics.Blit(source, resizeRT);
        
        // ---------------------------- write from texture to file
        var narray = new NativeArray<byte>(width * height * 4, Allocator.Persistent);
        var request = AsyncGPUReadback.RequestIntoNativeArray(ref narray, resizeRT,0, (AsyncGPUReadbackRequest request) =>
        {
	        if (!request.hasError)
	        {
		        NativeArray<byte> encodedData;
		        switch (fileFormat)
		        {
			        case SaveTextureFileFormat.EXR:
				        encodedData = ImageConversion.EncodeNativeArrayToEXR(narray, resizeRT.graphicsFormat, (uint) width, (uint) height);
				        break;

			        case SaveTextureFileFormat.JPG:
				        encodedData = ImageConversion.EncodeNativeArrayToJPG(narray, resizeRT.graphicsFormat, (uint) width, (uint) height, quality: jpgQuality);
				        break;

			        case SaveTextureFileFormat.TGA:
				        encodedData = ImageConversion.EncodeNativeArrayToTGA(narray, resizeRT.graphicsFormat, (uint) width, (uint) height);
				        break;

			        default:
				        encodedData = ImageConversion.EncodeNativeArrayToPNG(narray, resizeRT.graphicsFormat, (uint) width, (uint) height);
				        break;
		        }
                // The extension is the enum name, e.g. "shot" becomes "shot.PNG", so filePath
                // should carry no extension.
                File.WriteAllBytes(filePath + "." + fileFormat, encodedData.ToArray());
		        encodedData.Dispose();
	        }
            // Disposed and released on both the success and the error path.
            narray.Dispose();
            RenderTexture.ReleaseTemporary(resizeRT);
            done?.Invoke(!request.hasError);
        });
        
        // Blocks until the readback finishes.
        if (!asynchronous)
            request.WaitForCompletion();
    }
}
