/*
 * Reads ASCII STL text by matching regular expressions against the whole file. Each facet block
 * yields three consecutive vertex positions. The normal written in the file is matched but not
 * captured, and normals come from ComputeNormals instead. No index array is set. The node name is
 * the first token after "solid", or an empty string when there is none.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OGLEngine.Mesh;

namespace OGLEngine.Loader
{
    public class STLInterface : IModelWorker
    {
        private const string SPACE = @"\s+";
        private const string NDATA = @"\S+";
        private const string VDATA = @"(\S+)";

        private static readonly string[] extensions = {"stl"};

        /// <summary>
        /// Group 1 is the solid's name. An unmatched group converts to an empty string.
        /// </summary>
        private static readonly Regex regexHeader = new Regex(@"solid" + SPACE + VDATA);

        /// <summary>
        /// Has nine capture groups: groups 1–3 hold vertex 1's x, y, z, groups 4–6 vertex 2, and
        /// groups 7–9 vertex 3.
        /// </summary>
        private static readonly Regex regexTriangle = new Regex("facet" + SPACE + "normal" + SPACE + NDATA + SPACE +
                                                               NDATA + SPACE + NDATA + SPACE + "outer" + SPACE +
                                                               "loop" + SPACE + "vertex" + SPACE + VDATA + SPACE +
                                                               VDATA + SPACE + VDATA + SPACE + "vertex" + SPACE +
                                                               VDATA + SPACE + VDATA + SPACE + VDATA + SPACE +
                                                               "vertex" + SPACE + VDATA + SPACE + VDATA + SPACE +
                                                               VDATA + SPACE + "endloop" + SPACE + "endfacet");

        public ICollection<string> FileExtensions => extensions.ToList();

        internal STLInterface()
        {
        }

        public ModelNode LoadModel(Stream s)
        {
            var text = ModelLoader.GetStringFromStream(s);
            var matches = regexTriangle.Matches(text);
            // Three rows per facet. Text with no facet blocks gives an empty array.
            var positions = new float[matches.Count*3, 3];
            var pos = 0;
            var model = new MeshData();
            foreach (Match match in matches)
            {
                for (var i = 0; i < 3; i++)
                {
                    // The group index is i*3+j+1. For example, vertex 2 (i=1) z (j=2) reads group
                    // 6. Invariant culture makes "." the decimal separator whatever the locale. A
                    // token that is not a number throws FormatException.
                    for (var j = 0; j < 3; j++) positions[pos, j] = float.Parse(match.Groups[i*3 + j + 1] + "", CultureInfo.InvariantCulture);
                    pos++;
                }
            }
            model.Positions = positions;
            model.ComputeNormals(false, false);
            return new ModelNode(model, regexHeader.Match(text).Groups[1] + "");
        }

        public void SaveModel(ModelNode model, Stream s)
        {
            return;
        }
    }
}
