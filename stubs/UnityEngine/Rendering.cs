// Stand-in for Unity's GPU readback, image encoding and native arrays: the readback copies a render
// texture's pixels out at once, PNG/JPG/TGA are encoded for real through StbImageWriteSharp, and EXR,
// which no served package encodes, is a plain stand-in that says so.
using System;
using System.IO;
using StbImageWriteSharp;
using Unity.Collections;

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { R8G8B8A8_UNorm }
}

namespace UnityEngine.Rendering
{
    public struct AsyncGPUReadbackRequest
    {
        public bool hasError { get; internal set; }
        public void WaitForCompletion() { }
    }

    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest RequestIntoNativeArray<T>(ref NativeArray<T> output, Texture src, int mipIndex, Action<AsyncGPUReadbackRequest> callback) where T : struct
        {
            var request = new AsyncGPUReadbackRequest();
            var px = src.Pixels;
            if (output.Length < px.Length * 4 || !(output is NativeArray<byte> bytes)) request.hasError = true;
            else
                for (int i = 0; i < px.Length; i++)
                {
                    bytes[i * 4] = px[i].r; bytes[i * 4 + 1] = px[i].g; bytes[i * 4 + 2] = px[i].b; bytes[i * 4 + 3] = px[i].a;
                }
            // The pixels are copied and the callback runs before this method returns, unlike
            // Unity, where the readback completes and the callback fires on a later frame.
            callback?.Invoke(request);
            return request;
        }
    }
}

namespace UnityEngine
{
    public static class ImageConversion
    {
        delegate void Writer(ImageWriter w, byte[] data, int width, int height, Stream s);

        static NativeArray<byte> Encode<T>(NativeArray<T> input, uint width, uint height, Writer write) where T : struct
        {
            var data = (byte[])(object)input.ToArray();
            // Unity's rows run bottom-up; image files run top-down.
            var flipped = new byte[width * height * 4];
            int row = (int)width * 4;
            for (int y = 0; y < height; y++) Array.Copy(data, y * row, flipped, ((int)height - 1 - y) * row, row);
            using var ms = new MemoryStream();
            write(new ImageWriter(), flipped, (int)width, (int)height, ms);
            return new NativeArray<byte>(ms.ToArray(), Unity.Collections.Allocator.Persistent);
        }

        public static NativeArray<byte> EncodeNativeArrayToPNG<T>(NativeArray<T> input, Experimental.Rendering.GraphicsFormat format, uint width, uint height, uint rowBytes = 0) where T : struct
            => Encode(input, width, height, (w, d, x, y, s) => w.WritePng(d, x, y, ColorComponents.RedGreenBlueAlpha, s));
        public static NativeArray<byte> EncodeNativeArrayToTGA<T>(NativeArray<T> input, Experimental.Rendering.GraphicsFormat format, uint width, uint height, uint rowBytes = 0) where T : struct
            => Encode(input, width, height, (w, d, x, y, s) => w.WriteTga(d, x, y, ColorComponents.RedGreenBlueAlpha, s));
        public static NativeArray<byte> EncodeNativeArrayToJPG<T>(NativeArray<T> input, Experimental.Rendering.GraphicsFormat format, uint width, uint height, uint rowBytes = 0, int quality = 75) where T : struct
            => Encode(input, width, height, (w, d, x, y, s) => w.WriteJpg(d, x, y, ColorComponents.RedGreenBlueAlpha, s, quality));
        /// <summary>Stand-in: no served package encodes EXR, so this writes the raw RGBA bytes unencoded.</summary>
        public static NativeArray<byte> EncodeNativeArrayToEXR<T>(NativeArray<T> input, Experimental.Rendering.GraphicsFormat format, uint width, uint height, uint rowBytes = 0) where T : struct
        {
            Debug.LogWarning("EXR encoding is a stand-in here: the raw pixels are written unencoded");
            return new NativeArray<byte>((byte[])(object)input.ToArray(), Unity.Collections.Allocator.Persistent);
        }
    }
}

namespace Unity.Collections
{
    public enum Allocator { Persistent }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        T[] items;
        public NativeArray(int length, Allocator allocator) { items = new T[length]; }
        public NativeArray(T[] array, Allocator allocator) { items = (T[])array.Clone(); }
        public int Length => items?.Length ?? 0;
        public T this[int index] { get => items[index]; set => items[index] = value; }
        public T[] ToArray() => (T[])items.Clone();
        /// <summary>
        /// Nothing is freed here and the array stays usable after Dispose, unlike Unity, where
        /// safety checks make a disposed NativeArray throw on access.
        /// </summary>
        public void Dispose() { }
    }
}
