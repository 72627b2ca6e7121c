/*
 * xUnit tests that pass two-dimensional float vectors to AnnIndex as raw bytes. They check that
 * search lists vector ids nearest first, that Build and BuildWithMetaData replace the contents
 * while Add and AddWithMetaData append, that bad lengths or metadata counts return false and leave
 * the index as it was, and that disposing twice is harmless.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.ANN.SPTAGManaged;
using Xunit;

public class AnnIndexTests
{
    static byte[] Floats(params float[] values) => MemoryMarshal.AsBytes(values.AsSpan()).ToArray();

    static int[] Vids(AnnIndex index, int num, params float[] query) => index.Search(Floats(query), num).Select(r => r.VID).ToArray();

    [Fact]
    public void BuildThenSearchGivesNearestFirst()
    {
        using AnnIndex index = new AnnIndex(2);
        Assert.True(index.Build(Floats(0, 0, 3, 3, 1, 1), 3));
        // The query (1.2, 1.2) lies about 0.28 from vid 2 at (1, 1), 1.70 from vid 0 and 2.55 from
        // vid 1, so the first two are 2 then 0.
        Assert.Equal(new[] { 2, 0 }, Vids(index, 2, 1.2f, 1.2f));
    }

    [Fact]
    public void BuildWithMetaDataReplacesTheIndex()
    {
        using AnnIndex index = new AnnIndex(2);
        index.Build(Floats(0, 0, 3, 3, 1, 1), 3);
        Assert.True(index.BuildWithMetaData(Floats(5, 5, 9, 9), "a\nb"u8.ToArray(), 2, true));
        // Asking for five but getting only two shows that the three earlier vectors are gone: (9,
        // 9) as vid 1 lies 1.41 from the query and (5, 5) as vid 0 lies 4.24 from it.
        Assert.Equal(new[] { 1, 0 }, Vids(index, 5, 8, 8));
    }

    [Fact]
    public void AddAndAddWithMetaDataGoOnFromTheLastVid()
    {
        using AnnIndex index = new AnnIndex(2);
        index.Build(Floats(0, 0), 1);
        Assert.True(index.Add(Floats(4, 4), 1));
        Assert.True(index.AddWithMetaData(Floats(9, 9, 7, 7), "a\nb"u8.ToArray(), 2, false));
        // Ids continue in order of insertion, so (0, 0) is 0, (4, 4) is 1, (9, 9) is 2 and (7, 7)
        // is 3, and from (7, 7) the distances are 0, 2.83, 4.24 and 9.90.
        Assert.Equal(new[] { 3, 2, 1, 0 }, Vids(index, 9, 7, 7));
    }

    [Fact]
    public void WrongDataLengthOrMetaCountReturnsFalseAndKeepsTheIndex()
    {
        using AnnIndex index = new AnnIndex(2);
        index.Build(Floats(0, 0), 1);
        // Three floats cannot split into two vectors of two, the next call gives four floats for
        // one vector, and the metadata below names one entry for two vectors.
        Assert.False(index.Build(Floats(1, 1, 2), 2));
        Assert.False(index.Add(Floats(1, 1, 2, 2), 1));
        Assert.False(index.BuildWithMetaData(Floats(1, 1, 2, 2), "a"u8.ToArray(), 2, false));
        // Only the original vector remains after the three failed calls.
        Assert.Equal(new[] { 0 }, Vids(index, 5, 1, 1));
    }

    [Fact]
    public void DisposingTwiceIsHarmless()
    {
        AnnIndex index = new AnnIndex(2);
        index.Build(Floats(0, 0), 1);
        BasicResult result = index.Search(Floats(0, 0), 1)[0];
        result.Dispose();
        result.Dispose();
        index.Dispose();
        index.Dispose();
    }

    [Fact]
    public unsafe void StringToCharArrayCopiesAnsi()
    {
        // The buffer is released with Marshal.FreeHGlobal, so the test expects
        // string_to_char_array to allocate it from that heap.
        sbyte* chars = NativeObjectBase.string_to_char_array("vec");
        Assert.Equal("vec", new string(chars));
        Marshal.FreeHGlobal((IntPtr)chars);
    }
}
