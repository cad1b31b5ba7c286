// Stand-in for OpenTK's GLControl (not part of the OpenTK 2.0.0 package): a Windows Forms control
// that renders through an OpenTK 2.0 GraphicsContext on its own window handle. Only the members
// the 3D view calls: MakeCurrent and SwapBuffers (the rest comes from UserControl).
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK
{
    public class GLControl : UserControl
    {
        private IWindowInfo _windowInfo;
        private IGraphicsContext _context;

        public GLControl()
        {
            // GL draws the whole client area, so Windows Forms paints no background under it.
            SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // CS_OWNDC: a GL context needs a device context of its own that stays valid.
                CreateParams createParams = base.CreateParams;
                createParams.ClassStyle |= 0x20;
                return createParams;
            }
        }

        /// <summary>
        /// Makes this control's context current on the calling thread. The first call creates the
        /// window handle (the control may not have a parent yet) and a GL context on it. Version 1.0
        /// asks for a compatibility context, for which drivers give their highest compatibility
        /// version; the engine uses the fixed-function matrices and luminance textures that a core
        /// profile lacks.
        /// </summary>
        public void MakeCurrent()
        {
            if (_context == null)
            {
                // OpenTK sets up its platform layer first, as it asks when a foreign toolkit owns
                // the window.
                Toolkit.Init();
                _windowInfo = Utilities.CreateWindowsWindowInfo(Handle);
                _context = new GraphicsContext(GraphicsMode.Default, _windowInfo, 1, 0, GraphicsContextFlags.Default);
                _context.MakeCurrent(_windowInfo);
                ((IGraphicsContextInternal)_context).LoadAll();
                return;
            }
            _context.MakeCurrent(_windowInfo);
        }

        public void SwapBuffers()
        {
            _context.SwapBuffers();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _context?.Dispose();
                _windowInfo?.Dispose();
                _context = null;
                _windowInfo = null;
            }
            base.Dispose(disposing);
        }
    }
}
