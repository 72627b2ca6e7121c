/*
 * Builds a two-dimensional index from three float vectors, adds a fourth with metadata, then
 * prints the ids of the two vectors nearest a query, disposing each result.
 */
#:project ../src/AnnIndex.csproj
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.ANN.SPTAGManaged;

static byte[] Floats(params float[] p_values) => MemoryMarshal.AsBytes(p_values.AsSpan()).ToArray();

using AnnIndex index = new AnnIndex(2);
Console.WriteLine($"Build: {index.Build(Floats(0, 0, 1, 0, 0, 1), 3)}");
Console.WriteLine($"AddWithMetaData: {index.AddWithMetaData(Floats(5, 5), Encoding.UTF8.GetBytes("far"), 1, false)}");
foreach (BasicResult hit in index.Search(Floats(4, 4), 2))
{
    Console.WriteLine($"VID: {hit.VID}");
    hit.Dispose();
}
