/*
 * Contract that lets other code read, overwrite and append table positions through the current
 * selection, show a live 3D teach position, and follow selection and availability changes.
 */
using System.Windows.Media.Media3D;

namespace Zallevia.Sequencer.UiPositionTable.Services
{
    public interface IJogPositionService
    {
        bool CanGetSetPosition { get; }

        event System.EventHandler<bool> CanGetSetPositionChanged;

        event System.EventHandler<int> SelectedIndexChanged;

        bool GetCurrentActivePostion(out Point3D position);

        int GetCurrentActivePostionIndex();

        void SetCurrentActivePostion(Point3D position);

        void AddNewPostion(Point3D position);

        void SetCurrent3dTeachPosition(Point3D position);

        void SetCurrent3dTeachPositionVisibility(bool visible);
    }
}
