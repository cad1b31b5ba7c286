/*
 * Builds a tree of optionally named nodes, each of which may hold one mesh. Flattening walks the
 * tree in preorder: ComputeArraySize sizes the array exactly, and the private ToArray fills it.
 * GetMergedMesh merges the meshes from that walk. Simplify prunes empty branches. ToEntity turns
 * the tree into SolidModel entities and entity groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OGLEngine.Entities;
using OGLEngine.Mesh;

namespace OGLEngine.Loader
{
    public class ModelNode
    {
        public readonly LinkedList<ModelNode> Children = new LinkedList<ModelNode>();
        public string Name;
        public MeshData Data;

        public ModelNode(string name = null)
        {
            Name = name;
            Data = null;
        }

        public ModelNode(MeshData data, string name = null)
        {
            Name = name;
            Data = data;
        }

        public MeshData GetMergedMesh()
        {
            return MeshData.Merge(ToMeshArray());
        }

        /// <summary>
        /// Works bottom-up: null children are dropped and every child is replaced by its simplified
        /// form. A leaf without data returns null. A node without data that has one child collapses
        /// into that child, which drops this node's name. For example, A → B → C with data only at
        /// C returns C from both B and A.
        /// </summary>
        public ModelNode Simplify()
        {
            var simplifiedChildren = new LinkedList<ModelNode>();
            foreach (var child in Children)
            {
                if (child == null) continue;
                var simplified = child.Simplify();
                if (simplified != null) simplifiedChildren.AddLast(simplified);
            }
            Children.Clear();
            foreach (var child in simplifiedChildren) Children.AddLast(child);
            switch (simplifiedChildren.Count)
            {
                case 0:
                    return Data == null ? null : this;
                case 1:
                    return Data == null ? simplifiedChildren.First.Value : this;
                default:
                    return this;
            }
        }

        private int ComputeArraySize()
        {
            // Counts every node in the subtree, so the array in ToArray gets exactly one entry per
            // node.
            var size = 1; //Including self
            foreach (var child in Children) size += child.ComputeArraySize();
            return size;
        }

        /// <summary>
        /// Writes this node and then each child subtree in preorder. It returns the next free
        /// index.
        /// </summary>
        private int ToArray(ModelNode[] dst, int pos)
        {
            dst[pos++] = this;
            foreach (var child in Children) pos = child.ToArray(dst, pos);
            return pos;
        }

        public ModelNode[] ToArray()
        {
            var arr = new ModelNode[ComputeArraySize()];
            ToArray(arr, 0);
            return arr;
        }

        /// <summary>
        /// Keeps preorder and skips nodes without data.
        /// </summary>
        public MeshData[] ToMeshArray()
        {
            var res = new LinkedList<MeshData>();
            foreach (var node in ToArray())
            {
                if (node.Data != null) res.AddLast(node.Data);
            }
            return res.ToArray();
        }

        /// <summary>
        /// Children are converted first, so the entity tree is built from the leaves up.
        /// </summary>
        public Entity ToEntity(Engine engine)
        {
            var children = new LinkedList<Entity>();
            foreach (var child in Children)
            {
                children.AddLast(child.ToEntity(engine));
            }
            if (Data != null)
            {
                // A node with data becomes a SolidModel that carries the converted children
                // directly.
                var e = Name == null ? new SolidModel(engine) : new SolidModel(engine, Name);
                e.SetData(Data);
                e.AddChildren(children);
                return e;

            }
            // A node without data becomes a group when it has several children. With one child,
            // that child is returned and this node's name is lost. With no children, First is
            // null, so such nodes must be pruned beforehand, for example by Simplify.
            if (children.Count > 1) return Name == null
                ? Entity.GroupEntities(children.ToArray())
                : Entity.GroupEntities(Name, children.ToArray());
            return children.First.Value;
        }
    }
}
