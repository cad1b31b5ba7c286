/*
 * Lets several cameras render into one shared framebuffer, each into its own color attachment. A
 * camera joins through AddCamera, which gives it the lowest free slot index. ChangeSize rebuilds
 * the framebuffer and its depth renderbuffer, then resizes every member camera's texture and
 * attaches it at that camera's slot. Activate binds the framebuffer and directs drawing to only
 * the active camera's attachment. A camera added after the last ChangeSize has a slot but no
 * attached texture until ChangeSize runs again, and before the first ChangeSize the framebuffer
 * name is 0.
 */
using System.Collections.Generic;
using OGLEngine.Native;

namespace OGLEngine.Entities
{
    public sealed class CameraGroup
    {
        /// <summary>
        /// Slot index i maps to COLOR_ATTACHMENTi.
        /// </summary>
        private static readonly GLEnum[] colorAttachments = {
            GLEnum.COLOR_ATTACHMENT0, GLEnum.COLOR_ATTACHMENT1, GLEnum.COLOR_ATTACHMENT2, GLEnum.COLOR_ATTACHMENT3,
            GLEnum.COLOR_ATTACHMENT4, GLEnum.COLOR_ATTACHMENT5, GLEnum.COLOR_ATTACHMENT6, GLEnum.COLOR_ATTACHMENT7,
            GLEnum.COLOR_ATTACHMENT8, GLEnum.COLOR_ATTACHMENT9, GLEnum.COLOR_ATTACHMENT10, GLEnum.COLOR_ATTACHMENT11,
            GLEnum.COLOR_ATTACHMENT12, GLEnum.COLOR_ATTACHMENT13, GLEnum.COLOR_ATTACHMENT14, GLEnum.COLOR_ATTACHMENT15
        };

        /// <summary>
        /// slotFill[i] is true while some camera owns slot i. Its length is the driver's
        /// MAX_COLOR_ATTACHMENTS, which caps how many cameras one group can hold.
        /// </summary>
        private readonly bool[] slotFill;
        /// <summary>
        /// Maps each member camera to its slot index, the inverse of slotFill.
        /// </summary>
        private readonly IDictionary<Camera, int> cameras = new Dictionary<Camera, int>();
        private int fbo;
        private int rbo;
        internal readonly Engine Engine;

        public int Width { get; private set; }
        public int Height { get; private set; }

        public CameraGroup(Engine engine)
        {
            Engine = engine;
            slotFill = new bool[Engine.GL.GetInteger(GLEnum.MAX_COLOR_ATTACHMENTS)];
        }

        public void ChangeSize(int width, int height)
        {
            Width = width;
            Height = height;
            // Old objects are deleted before new ones are made. On the first call both names are
            // 0, which GL ignores on delete.
            Engine.GL.DeleteFramebuffer(fbo);
            Engine.GL.DeleteRenderbuffer(rbo);
            fbo = Engine.GL.GenFramebuffer();
            Engine.GL.BindFramebuffer(GLEnum.FRAMEBUFFER, fbo);
            rbo = Engine.GL.GenRenderbuffer();
            Engine.GL.BindRenderbuffer(GLEnum.RENDERBUFFER, rbo);
            // One 24-bit depth buffer at the group size serves every camera in the group.
            Engine.GL.RenderbufferStorage(GLEnum.RENDERBUFFER, GLEnum.DEPTH_COMPONENT24, width, height);
            Engine.GL.FramebufferRenderbuffer(GLEnum.FRAMEBUFFER, GLEnum.DEPTH_ATTACHMENT, GLEnum.RENDERBUFFER,
                rbo);
            // The framebuffer stays bound through this loop, so each texture attaches to it at the
            // camera's own slot.
            foreach (var camera in cameras.Keys)
            {
                camera.UpdateTexture(width, height);
                Engine.GL.FramebufferTexture2D(GLEnum.FRAMEBUFFER, colorAttachments[cameras[camera]],
                    GLEnum.TEXTURE_2D, camera.Texture, 0);
            }
            // Unbinding keeps later GL calls from changing this framebuffer.
            Engine.GL.BindFramebuffer(GLEnum.FRAMEBUFFER, 0);
            Engine.GL.BindRenderbuffer(GLEnum.RENDERBUFFER, 0);
        }

        internal void Activate(Camera camera)
        {
            Engine.GL.BindFramebuffer(GLEnum.FRAMEBUFFER, fbo);
            // Limits output to this camera's attachment. The dictionary indexer throws if the
            // camera is not in this group.
            Engine.GL.DrawBuffers(new[] {colorAttachments[cameras[camera]]});
        }

        internal void AddCamera(Camera camera)
        {
            // Adding the same camera twice keeps its existing slot.
            if (cameras.ContainsKey(camera)) return;
            // Takes the lowest free slot. For example, with slots 0 and 1 taken and then 0 freed,
            // the next camera gets 0.
            for (var i = 0; i < slotFill.Length; i++)
            {
                if (!slotFill[i])
                {
                    cameras.Add(camera, i);
                    slotFill[i] = true;
                    break;
                }
            }
            // The loop only adds the camera if it found a free slot, so its absence here means
            // every slot is full.
            if (!cameras.ContainsKey(camera)) throw new EngineException("All color attachments in use");
        }

        internal void RemoveCamera(Camera camera)
        {
            int position;
            // An unknown camera is ignored. A freed slot goes to the next AddCamera.
            if (!cameras.TryGetValue(camera, out position)) return;
            cameras.Remove(camera);
            slotFill[position] = false;
        }
    }
}
