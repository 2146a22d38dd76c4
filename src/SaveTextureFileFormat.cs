/// <summary>
/// The names become file extensions.
/// </summary>
public enum SaveTextureFileFormat {
    EXR,
    JPG,
    PNG,
    TGA
}
