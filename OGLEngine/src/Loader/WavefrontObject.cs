/*
 * Reads OBJ text line by line. Only "v" lines and "f" lines are used, plus "o" and "g" lines,
 * which close the current group. Positions go into one list for the whole file, because OBJ face
 * indices are global. Faces are fan-triangulated into the current group's index list. Each group
 * with faces becomes a child of a root node that has no data. After reading, each child gets the
 * same position array, its indices are range-checked, and its normals are computed. Texture and
 * normal references inside faces are ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using OGLEngine.Math;
using OGLEngine.Mesh;

namespace OGLEngine.Loader
{
    /// <summary>
    /// Loader for OBJ (Wavefront) files.
    /// </summary>
    public class WavefrontObject : IModelWorker
    {
        private const string SPACE = @"\s+";
        private const string DATA = @"\S+";
        private const string CDATA = @"(\S+)";

        private static readonly string[] extensions = {"obj"};
        /// <summary>
        /// The first run of non-whitespace is the line's keyword. Blank lines give an empty
        /// keyword, which matches no case.
        /// </summary>
        private static readonly Regex regexLine = new Regex(CDATA);
        private static readonly Regex regexVertex = new Regex("v" + SPACE + CDATA + SPACE + CDATA + SPACE + CDATA);

        /// <summary>
        /// Each match is one token, and group 1 is the text before any slash. For example, "7/3/2"
        /// gives "7". The keyword "f" itself is match 0.
        /// </summary>
        private static readonly Regex regexFacet = new Regex("([^/\\s]+)" + @"(?:" + @"/" + @"\S*" + ")?");

        public ICollection<string> FileExtensions => extensions.ToList();

        public ModelNode LoadModel(Stream s)
        {
            return new Loader(s).result;
        }

        public void SaveModel(ModelNode model, Stream s)
        {
            return;
        }

        /// <summary>
        /// Internal class that processes actual data stream into model.
        /// </summary>
        private class Loader
        {
            /// <summary>
            /// Shared across all groups, since face indices count from the start of the file.
            /// </summary>
            private readonly LinkedList<Vector3D> positions = new LinkedList<Vector3D>();
            /// <summary>
            /// Holds only the current group's triangle indices.
            /// </summary>
            private readonly LinkedList<uint> indices = new LinkedList<uint>();

            internal readonly ModelNode result = new ModelNode();

            private void FinishGroup()
            {
                // A group with no faces, such as after two "o" lines in a row, makes no node.
                if (indices.Count == 0) return;
                var group = new MeshData();
                // ToArray copies the list, so clearing it afterwards does not touch the group's
                // data.
                group.Indices = indices.ToArray();
                indices.Clear(); //List will be reused
                result.Children.AddLast(new ModelNode(group));
            }

            private void ProcessLine(string line)
            {
                var head = regexLine.Match(line).Groups[1] + "";
                switch (head)
                {
                    case "o":
                    case "g":
                        FinishGroup();
                        break;

                    case "v":
                        // A "v" line without three values leaves its groups empty, and float.Parse
                        // throws on "".
                        var vMatch = regexVertex.Match(line);
                        positions.AddLast(new Vector3D(
                            float.Parse(vMatch.Groups[1] + "", CultureInfo.InvariantCulture),
                            float.Parse(vMatch.Groups[2] + "", CultureInfo.InvariantCulture),
                            float.Parse(vMatch.Groups[3] + "", CultureInfo.InvariantCulture)
                            ));
                        break;

                    case "f":
                        var fMatch = regexFacet.Matches(line);
                        // One slot per vertex reference, skipping the keyword match.
                        var facetPos = new uint[fMatch.Count - 1];
                        for (var i = 0; i < facetPos.Length; i++)
                        {
                            var ind =
                                int.Parse(fMatch[i + 1].Groups[1] + "", CultureInfo.InvariantCulture);
                            // OBJ indices are 1-based, and negative ones count back from the
                            // vertices read so far. With 10 positions, "1" gives 0 and "-1" gives
                            // 9. An index of 0 wraps to uint.MaxValue and fails the range check
                            // later.
                            facetPos[i] = (uint) (ind < 0 ? positions.Count + ind : ind - 1);
                        }
                        // Fans out from the first vertex. Quad a b c d gives (a,b,c) and (a,c,d).
                        // Fewer than three references add nothing.
                        for (var i = 2; i < facetPos.Length; i++)
                        {
                            indices.AddLast(facetPos[0]);
                            indices.AddLast(facetPos[i - 1]);
                            indices.AddLast(facetPos[i]);
                        }
                        break;
                }
            }

            internal Loader(Stream s)
            {
                // Lines are split on the '\n' byte, which never occurs inside a multi-byte UTF-8
                // sequence. A trailing '\r' stays on the line, but the regexes treat it as
                // whitespace.
                var bytes = ModelLoader.GetBytesFromStream(s);
                var lastLF = -1;
                var lineCount = 0;
                do
                {
                    lineCount++;
                    var lastCR = lastLF + 1;
                    lastLF = Array.IndexOf(bytes, (byte) '\n', lastCR);
                    // The last line may lack a newline. A file ending in '\n' processes one extra
                    // empty line, which has no effect.
                    if (lastLF == -1) lastLF = bytes.Length;
                    var line = Encoding.UTF8.GetString(bytes, lastCR, lastLF - lastCR);
                    ProcessLine(line);
                } while (lastLF < bytes.Length);
                // Closes the group still open at the end of the file.
                FinishGroup();

                var positionArray = new float[positions.Count,3];
                var i1 = 0;
                foreach (var position in positions)
                {
                    positionArray[i1, 0] = position.X;
                    positionArray[i1, 1] = position.Y;
                    positionArray[i1, 2] = position.Z;
                    i1++;
                }
                // Every group references the same position array, including vertices no group
                // uses.
                foreach (var node in result.Children)
                {
                    foreach (var index in node.Data.Indices)
                    {
                        // Checked against the final vertex count, after every line has been read.
                        if (index >= (uint) positions.Count) throw new EngineException("Face index out of range");
                    }
                    node.Data.Positions = positionArray;
                    node.Data.ComputeNormals(true, false);
                }
            }
        }
    }
}
