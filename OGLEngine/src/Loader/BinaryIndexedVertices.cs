/*
 * Reads and writes a binary mesh format. The file starts with a header: name length (Int16), index
 * count, vertex count and a mask byte. The UTF-8 name follows, then the index, position, normal
 * and texture-coordinate arrays in that order, each present only when its mask bit is set.
 * LoadModel yields a single node with no children. SaveModel first merges the whole model tree
 * through GetMergedMesh, so the hierarchy is flattened and only the root name is kept. Values are
 * little-endian, as BinaryReader and BinaryWriter use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OGLEngine.Mesh;

namespace OGLEngine.Loader
{
    public class BinaryIndexedVertices : IModelWorker
    {
        /// <summary>
        /// Stored without a dot, because ModelLoader looks extensions up in lowercase and without
        /// one.
        /// </summary>
        private static readonly string[] extensions = {"biv"};

        /// <summary>
        /// Builds a new list on each call, so callers cannot change the static array.
        /// </summary>
        public ICollection<string> FileExtensions => extensions.ToList();

        internal BinaryIndexedVertices()
        {
        }

        public ModelNode LoadModel(Stream s)
        {
            var r = new BinaryReader(s);
            var res = new MeshData();
            // This read order must match the order SaveModel writes in.
            var length = r.ReadInt16();
            var iCount = r.ReadInt32();
            var vCount = r.ReadInt32();
            var mask = (DataMask) r.ReadByte();
            // Negative counts are rejected before any array is allocated from them.
            if (length < 0 || iCount < 0 || vCount < 0) throw new EngineException("Invalid model data size");
            var nameBytes = r.ReadBytes(length);
            // ReadBytes returns fewer bytes at the end of the stream instead of throwing.
            if (nameBytes.Length != length) throw new EndOfStreamException();
            var name = Encoding.UTF8.GetString(nameBytes, 0, length);
            // For seekable streams, the size is checked before allocating. For example, 3 indices
            // plus 2 vertices with positions and normals need 12 + 24 + 24 = 60 bytes. Using long
            // keeps vCount*12 from overflowing. Non-seekable streams instead throw
            // EndOfStreamException partway through reading.
            if (s.CanSeek)
            {
                long needed = 0;
                if (mask.HasFlag(DataMask.INDICES)) needed += (long) iCount * 4;
                if (mask.HasFlag(DataMask.POSITIONS)) needed += (long) vCount * 12;
                if (mask.HasFlag(DataMask.NORMALS)) needed += (long) vCount * 12;
                if (mask.HasFlag(DataMask.TEXCOORDS)) needed += (long) vCount * 8;
                if (needed > s.Length - s.Position) throw new EngineException("Invalid model data size");
            }
            // Arrays whose bit is clear keep whatever MeshData holds by default.
            if (mask.HasFlag(DataMask.INDICES))
            {
                res.Indices = new uint[iCount];
                for (var i = 0; i < iCount; i++) res.Indices[i] = r.ReadUInt32();
            }
            if (mask.HasFlag(DataMask.POSITIONS))
            {
                // One row per vertex, filled x, y, z in file order.
                res.Positions = new float[vCount,3];
                for (var i = 0; i < vCount; i++)
                {
                    res.Positions[i, 0] = r.ReadSingle();
                    res.Positions[i, 1] = r.ReadSingle();
                    res.Positions[i, 2] = r.ReadSingle();
                }
            }
            if (mask.HasFlag(DataMask.NORMALS))
            {
                res.Normals = new float[vCount,3];
                for (var i = 0; i < vCount; i++)
                {
                    res.Normals[i, 0] = r.ReadSingle();
                    res.Normals[i, 1] = r.ReadSingle();
                    res.Normals[i, 2] = r.ReadSingle();
                }
            }
            if (mask.HasFlag(DataMask.TEXCOORDS))
            {
                res.TexCoords = new float[vCount,2];
                for (var i = 0; i < vCount; i++)
                {
                    res.TexCoords[i, 0] = r.ReadSingle();
                    res.TexCoords[i, 1] = r.ReadSingle();
                }
            }
            return new ModelNode(res, name);
        }

        public void SaveModel(ModelNode model, Stream s)
        {
            var w = new BinaryWriter(s);
            var data = model.GetMergedMesh();
            // A null name is written as a zero-length name.
            var nameBytes = Encoding.UTF8.GetBytes(model.Name ?? "");
            // Each bit is set only when the matching array is non-null, so LoadModel reads back
            // exactly the arrays written here.
            var mask = (byte) (
                (data.Indices == null ? 0 : (byte) DataMask.INDICES) |
                (data.Positions == null ? 0 : (byte) DataMask.POSITIONS) |
                (data.Normals == null ? 0 : (byte) DataMask.NORMALS) |
                (data.TexCoords == null ? 0 : (byte) DataMask.TEXCOORDS)
                );
            var dMask = (DataMask) mask;
            w.Write((short) nameBytes.Length);
            w.Write(data.IndexCount);
            w.Write(data.VertexCount);
            w.Write((byte) mask);
            w.Write(nameBytes, 0, nameBytes.Length);
            // foreach walks a multidimensional array in row-major order, giving x, y, z per vertex
            // as LoadModel expects.
            if (dMask.HasFlag(DataMask.INDICES)) foreach (var index in data.Indices) w.Write(index);
            if (dMask.HasFlag(DataMask.POSITIONS)) foreach (float i in data.Positions) w.Write(i);
            if (dMask.HasFlag(DataMask.NORMALS)) foreach (float i in data.Normals) w.Write(i);
            if (dMask.HasFlag(DataMask.TEXCOORDS)) foreach (float i in data.TexCoords) w.Write(i);
        }

        /// <summary>
        /// These bit values are part of the file format. TEXCOORDS is the lowest bit and INDICES
        /// the highest used.
        /// </summary>
        [Flags]
        private enum DataMask : byte
        {
            INDICES = 1 << 3,
            POSITIONS = 1 << 2,
            NORMALS = 1 << 1,
            TEXCOORDS = 1,
            NONE = 0
        }
    }
}
