/*
 * Drives an orbiting view camera. Position, yaw, pitch and scale live in properties whose setters
 * raise ViewPortChangedEvent. Init builds the scene nodes these values act on: an outer sphere
 * that takes position and yaw, an inner child sphere that takes pitch and scale, and the camera as
 * a child of the inner sphere. ApplyCameraSphereTransforms rebuilds the two sphere transforms from
 * the properties, and GetViewProjectionMatrix turns the same state into one matrix. The MoveCamera
 * methods only enqueue combined animations; a per-frame caller advances the clock with UpdateTime
 * and then calls HandleAnimations, which writes eased values back into the properties. Init must
 * run before HandleAnimations, ApplyCameraSphereTransforms or GetViewProjectionMatrix, because
 * they use the sphere nodes directly.
 */
using System;
using System.Collections.Generic;
using OGLEngine;
using OGLEngine.Entities;
using OGLEngine.Mesh;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    public class CameraController
    {
        /// <summary>
        /// The code uses this as the default yaw (CameraSphereYaw), despite the X in its name;
        /// DefaultCameraYRotation likewise seeds the pitch.
        /// </summary>
        public const float DefaultCameraXRotation = 315;
        public const float DefaultCameraYRotation = 255;
        public const float DefaultCameraXPosition = 0;
        public const float DefaultCameraYPosition = 0;
        public const float DefaultCameraZPosition = 0;
        /// <summary>
        /// Target scale for MoveCameraToDefaultPosition; Init sets the same value 7 directly.
        /// </summary>
        public const float DefaultCameraScale = 7;
        public const float TeachCameraScale = 5;
        private double _time; //for animation (in seconds);

        private float _cameraSphereYaw;
        private float _cameraSpherePitch;
        private float _cameraSpherePositionZ;
        private float _cameraSpherePositionX;
        private float _cameraSpherePositionY;
        private float _cameraSphereScale;

        private Camera _camera;
        /// <summary>
        /// Outer node; ApplyCameraSphereTransforms gives it position and yaw, and it is the parent
        /// of the inner sphere.
        /// </summary>
        private TransparentModel _cameraViewSphere;
        /// <summary>
        /// Inner node; it gets pitch and scale and carries the camera, so both act on the camera's
        /// local offset.
        /// </summary>
        private TransparentModel _cameraInnerViewSphere;

        /// <summary>
        /// Every setter in this group raises ViewPortChangedEvent even when the value is unchanged.
        /// During an animation each frame sets five or six of them, so listeners receive that many
        /// events per frame.
        /// </summary>
        public float CameraSphereYaw
        {
            get { return _cameraSphereYaw; }
            set
            {
                _cameraSphereYaw = value;
                ViewPortChangedEvent?.Invoke(this, new EventArgs());
            }
        }

        public float CameraSpherePitch
        {
            get { return _cameraSpherePitch; }
            set
            {
                _cameraSpherePitch = value;
                ViewPortChangedEvent?.Invoke(this, new EventArgs());
            }
        }

        public float CameraSpherePositionZ
        {
            get { return _cameraSpherePositionZ; }
            set
            {
                _cameraSpherePositionZ = value;
                ViewPortChangedEvent?.Invoke(this, new EventArgs());
            }
        }

        public float CameraSpherePositionX
        {
            get { return _cameraSpherePositionX; }
            set
            {
                _cameraSpherePositionX = value;
                ViewPortChangedEvent?.Invoke(this, new EventArgs());
            }
        }

        public float CameraSpherePositionY
        {
            get { return _cameraSpherePositionY; }
            set
            {
                _cameraSpherePositionY = value;
                ViewPortChangedEvent?.Invoke(this, new EventArgs());
            }
        }

        public float CameraSphereScale
        {
            get { return _cameraSphereScale; }
            set
            {
                _cameraSphereScale = value;
                ViewPortChangedEvent?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// One WPF ExponentialEase is shared by every AnimationTask this class creates, so the
        /// EaseInOut mode set in the constructor applies to all of them.
        /// </summary>
        private System.Windows.Media.Animation.EasingFunctionBase _animationEase = new System.Windows.Media.Animation.ExponentialEase();

        private Queue<IAnimationTask> _animationTasks;
        /// <summary>
        /// The animation currently being driven, or null when idle; it is replaced as soon as
        /// another task is dequeued.
        /// </summary>
        private IAnimationTask _activeAnimationTask;

        public event EventHandler ViewPortChangedEvent;

        #region public functions

        public CameraController()
        {
            _animationTasks = new Queue<IAnimationTask>();
            _animationEase.EasingMode = System.Windows.Media.Animation.EasingMode.EaseInOut;
        }

        /// <summary>
        /// Sets the starting orbit, then creates the two spheres and the camera and links them as
        /// camera, inner sphere, outer sphere, engine root. The property setters here raise
        /// ViewPortChangedEvent before any node exists.
        /// </summary>
        public void Init( Engine engine)
        {
            //Create camera model
            CameraSphereScale = 7;
            CameraSphereYaw = DefaultCameraXRotation;
            CameraSpherePositionZ = 0;
            CameraSpherePitch = DefaultCameraYRotation;

            _cameraViewSphere = new TransparentModel(engine, "_cameraViewSphere", false);
            _cameraViewSphere.SetData(new CubicSphere(4));
            _cameraViewSphere.FrontColor.Assign(new OGLEngine.Math.Vector3D(0, 1, 0));

            _cameraInnerViewSphere = new TransparentModel(engine, "_cameraInnerViewSphere", false);
            _cameraInnerViewSphere.SetData(new CubicSphere(4));
            _cameraInnerViewSphere.FrontColor.Assign(new OGLEngine.Math.Vector3D(0, 1, 0));
            _cameraInnerViewSphere.Transform.RotateX(CameraSpherePitch);

            _camera = new Camera("_camera", engine, false, false);
            // Places the camera one unit along the inner sphere's local Z and turns it 90 about Z;
            // the inner sphere's pitch and scale then act on this offset.
            _camera.Transform.Translate(0, 0, 1).RotateZ(90);

            _cameraInnerViewSphere.AddChild(_camera);
            _cameraViewSphere.AddChild(_cameraInnerViewSphere);

            engine.Root.AddChild(_cameraViewSphere);
        }


        /// <summary>
        /// Advances the clock used for animation begin times and updates. Call it before
        /// HandleAnimations each frame so that both see the same time.
        /// </summary>
        public void UpdateTime(double delta)
        {
            _time += delta;
        }

        /// <summary>
        /// Rebuilds both node transforms from scratch. Without ToIdentity the translations and
        /// rotations would accumulate from call to call.
        /// </summary>
        public void ApplyCameraSphereTransforms()
        {
            _cameraViewSphere.Transform.ToIdentity();
            _cameraInnerViewSphere.Transform.ToIdentity();

            // Outer sphere: translate to the orbit centre, then yaw about Z. Inner sphere: pitch
            // about Y, then uniform scale.
            _cameraViewSphere.Transform.Translate(new OGLEngine.Math.Vector3D(CameraSpherePositionX, CameraSpherePositionY, CameraSpherePositionZ));
            _cameraViewSphere.Transform.RotateZ(CameraSphereYaw);
            _cameraInnerViewSphere.Transform.RotateY(CameraSpherePitch);
            _cameraInnerViewSphere.Transform.Scale(CameraSphereScale);
        }

        /// <summary>
        /// Needs a current GL context. It expects ApplyCameraSphereTransforms to have run, because
        /// rotations and scale are read back from the node transforms while the translation comes
        /// straight from the properties. The result is in OpenTK's row-vector order, the same order
        /// Math3d.UnProject uses when it inverts its matrix argument.
        /// </summary>
        public Matrix4d GetViewProjectionMatrix()
        {
            float[] mat = new float[16];
            // Reads the fixed-function GL projection matrix (16 floats, stored column-major by GL)
            // and converts it to an OpenTK matrix.
            GL.GetFloat(GetPName.ProjectionMatrix, mat);
            var projection = Math3d.ConvertMatrix(Math3d.ConvertMatrixFromArray(mat));

            var cameraSphereRotateMat = Matrix4d.LookAt(new Vector3d(0, 0, 2), new Vector3d(0, 0, 0), new Vector3d(-1, 0, 0));

            var cameraInnerSphereTransformMat = Math3d.ConvertMatrix(_cameraInnerViewSphere.Transform);
            // The scale of the inverted inner transform is the reciprocal of the sphere scale.
            // With CameraSphereScale 7, the inner transform is a rotation times scale 7, and its
            // inverse scales by 1/7.
            var innerSphereScaleMat = Matrix4d.Scale(cameraInnerSphereTransformMat.Inverted().ExtractScale());
            var innerSphereRotationMat = Matrix4d.Rotate(cameraInnerSphereTransformMat.ExtractRotation());

            var cameraSphereTransformMat = Math3d.ConvertMatrix(_cameraViewSphere.Transform);
            // The negated properties shift the world so that the orbit centre sits at the origin;
            // only the rotation of the outer transform is used, not its translation.
            var transformMat = Matrix4d.CreateTranslation(new Vector3d(-CameraSpherePositionX, -CameraSpherePositionY, -CameraSpherePositionZ));
            var sphereRotationMat = Matrix4d.Rotate(cameraSphereTransformMat.ExtractRotation());

            // OpenTK multiplies row vectors from the left, so a point is translated first, then
            // yawed, pitched, inverse-scaled, and finally passed through the fixed look-at from
            // (0,0,2) with up along -X.
            Matrix4d viewMat = transformMat * sphereRotationMat * innerSphereRotationMat * innerSphereScaleMat * cameraSphereRotateMat;

            // The camera projection and then the GL projection follow the view matrix in the same
            // row-vector order.
            return viewMat * Math3d.ConvertMatrix(_camera.Projection) * projection;
        }

        /// <summary>
        /// Resizes the camera viewport and rebuilds its projection; before Init the camera is null
        /// and the call does nothing.
        /// </summary>
        public void UpdateViewPortAndProjection(int width, int height)
        {
            _camera?.SetViewport(0, 0, width, height);
            if (_camera != null)
            {
                SetCameraProjection(_camera);
            }
        }

        /// <summary>
        /// Queues a one-second combined animation of position, yaw and pitch toward the given
        /// values, leaving the scale as it is. Start values are captured when HandleAnimations
        /// dequeues the task, not here.
        /// </summary>
        public void MoveCameraToPosition(float x, float y, float z, float yaw, float pitch)
        {
            double animationTime = 1.0f;

            var animationTaskX = new AnimationTask
            {
                AnimationProperty = AnimationProperty.CameraSpherePositionX,
                EasingFunction = _animationEase,
                DestValue = x,
                Duration = animationTime
            };

            var animationTaskY = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSpherePositionY,
                EasingFunction = _animationEase,
                DestValue = y,
                Duration = animationTime
            };

            var animationTaskZ = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSpherePositionZ,
                EasingFunction = _animationEase,
                DestValue = z,
                Duration = animationTime
            };

            var animationTaskyaw = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSphereYaw,
                EasingFunction = _animationEase,
                DestValue = yaw,
                Duration = animationTime
            };

            var animationTaskPitch = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSpherePitch,
                EasingFunction = _animationEase,
                DestValue = pitch,
                Duration = animationTime
            };

            var combinedAnimation = new CombinedAnimation();
            combinedAnimation.SubAnimationTasks.Add(animationTaskX);
            combinedAnimation.SubAnimationTasks.Add(animationTaskY);
            combinedAnimation.SubAnimationTasks.Add(animationTaskZ);
            combinedAnimation.SubAnimationTasks.Add(animationTaskyaw);
            combinedAnimation.SubAnimationTasks.Add(animationTaskPitch);

            _animationTasks.Enqueue(combinedAnimation);
        }

        /// <summary>
        /// Same as the five-argument overload, plus a sixth sub-task that animates
        /// CameraSphereScale to scale.
        /// </summary>
        public void MoveCameraToPosition(float x, float y, float z, float yaw, float pitch, float scale)
        {
            double animationTime = 1.0f;

            var animationTaskX = new AnimationTask
            {
                AnimationProperty = AnimationProperty.CameraSpherePositionX,
                EasingFunction = _animationEase,
                DestValue = x,
                Duration = animationTime
            };

            var animationTaskY = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSpherePositionY,
                EasingFunction = _animationEase,
                DestValue = y,
                Duration = animationTime
            };

            var animationTaskZ = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSpherePositionZ,
                EasingFunction = _animationEase,
                DestValue = z,
                Duration = animationTime
            };
            var animationTaskyaw = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSphereYaw,
                EasingFunction = _animationEase,
                DestValue = yaw,
                Duration = animationTime
            };

            var animationTaskPitch = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSpherePitch,
                EasingFunction = _animationEase,
                DestValue = pitch,
                Duration = animationTime
            };

            var animationTaskScale = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSphereScale,
                EasingFunction = _animationEase,
                DestValue = scale,
                Duration = animationTime
            };

            var combinedAnimation = new CombinedAnimation();
            combinedAnimation.SubAnimationTasks.Add(animationTaskX);
            combinedAnimation.SubAnimationTasks.Add(animationTaskY);
            combinedAnimation.SubAnimationTasks.Add(animationTaskZ);
            combinedAnimation.SubAnimationTasks.Add(animationTaskyaw);
            combinedAnimation.SubAnimationTasks.Add(animationTaskPitch);
            combinedAnimation.SubAnimationTasks.Add(animationTaskScale);

            _animationTasks.Enqueue(combinedAnimation);
        }

        /// <summary>
        /// Queues an animation back to the default constants, including DefaultCameraScale; it is
        /// dequeued after any moves queued before it.
        /// </summary>
        public void MoveCameraToDefaultPosition()
        {
            double animationTime = 1.0f;

            var animationTaskX = new AnimationTask
            {
                AnimationProperty = AnimationProperty.CameraSpherePositionX,
                EasingFunction = _animationEase,
                DestValue = DefaultCameraXPosition,
                Duration = animationTime
            };

            var animationTaskY = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSpherePositionY,
                EasingFunction = _animationEase,
                DestValue = DefaultCameraYPosition,
                Duration = animationTime
            };

            var animationTaskZ = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSpherePositionZ,
                EasingFunction = _animationEase,
                DestValue = DefaultCameraZPosition,
                Duration = animationTime
            };

            var animationTaskyaw = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSphereYaw,
                EasingFunction = _animationEase,
                DestValue = DefaultCameraXRotation,
                Duration = animationTime
            };

            var animationTaskPitch = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSpherePitch,
                EasingFunction = _animationEase,
                DestValue = DefaultCameraYRotation,
                Duration = animationTime
            };

            var animationTaskScale = new AnimationTask()
            {
                AnimationProperty = AnimationProperty.CameraSphereScale,
                EasingFunction = _animationEase,
                DestValue = DefaultCameraScale,
                Duration = animationTime
            };

            var combinedAnimation = new CombinedAnimation();
            combinedAnimation.SubAnimationTasks.Add(animationTaskX);
            combinedAnimation.SubAnimationTasks.Add(animationTaskY);
            combinedAnimation.SubAnimationTasks.Add(animationTaskZ);
            combinedAnimation.SubAnimationTasks.Add(animationTaskyaw);
            combinedAnimation.SubAnimationTasks.Add(animationTaskPitch);
            combinedAnimation.SubAnimationTasks.Add(animationTaskScale);

            _animationTasks.Enqueue(combinedAnimation);
        }

        /// <summary>
        /// Handles animations on camerasphere position and rotation.
        /// </summary>
        public void HandleAnimations()
        {
            // Each call dequeues at most one task and makes it active at once, replacing any
            // unfinished active task; the new task starts from the current property values.
            // Example: if two moves are queued in one frame, the first is driven for one call and
            // the second takes over on the next.
            if (_animationTasks.Count >= 1)
            {
                _activeAnimationTask = _animationTasks.Dequeue();
                _activeAnimationTask.AnimationBeginTime = _time;
                if (_activeAnimationTask.AnimationProperty == AnimationProperty.CombinedAnimation)
                {
                    var subTasks = (_activeAnimationTask as CombinedAnimation).SubAnimationTasks;
                    foreach (var task in subTasks)
                    {
                        SetupAnimationStartValues(task);
                    }
                }
                else if (_activeAnimationTask is AnimationTask animationTask)
                {
                    SetupAnimationStartValues(animationTask);
                }
            }

            if (_activeAnimationTask != null)
            {
                // The task is updated before its values are copied out, so the properties receive
                // this frame's values.
                _activeAnimationTask.Update(_time);
                if (_activeAnimationTask.AnimationProperty == AnimationProperty.CombinedAnimation)
                {
                    var subTasks = (_activeAnimationTask as CombinedAnimation).SubAnimationTasks;
                    foreach (var task in subTasks)
                    {
                        UpdateAnimationResult(task);
                    }
                }
                else if (_activeAnimationTask is AnimationTask animationTask)
                {
                    UpdateAnimationResult(animationTask);
                }

                // Pushes the new property values into the sphere nodes so the scene follows the
                // animation in the same frame.
                ApplyCameraSphereTransforms();

                // For a CombinedAnimation, EndReached turns true one call after its last sub-task
                // finishes, so the final values are applied once more before the task is dropped.
                if (_activeAnimationTask.EndReached)
                {
                    _activeAnimationTask = null;
                }
            }
        }

        #endregion

        #region private functions

        /// <summary>
        /// The second argument is the first times height/width, so the frustum keeps the viewport's
        /// aspect ratio. Example: an 800x600 viewport gives 0.1 and 0.075.
        /// </summary>
        private void SetCameraProjection(Camera camera)
        {
            camera.Projection.ToIdentity();
            camera.Projection.ProjectPerspective(0.1f, 0.1f * camera.Height / camera.Width, 0.2f, 10000.0f);
        }

        /// <summary>
        /// Each sub-task takes its start value from its property at dequeue time, so an animation
        /// begins from wherever the camera currently is.
        /// </summary>
        private void SetupAnimationStartValues(AnimationTask task)
        {
            if (task.AnimationProperty == AnimationProperty.CameraSpherePositionX)
            {
                task.BeginValue = CameraSpherePositionX;
                task.CurrentValue = CameraSpherePositionX;
            }
            else if (task.AnimationProperty == AnimationProperty.CameraSpherePositionY)
            {
                task.BeginValue = CameraSpherePositionY;
                task.CurrentValue = CameraSpherePositionY;
            }
            else if (task.AnimationProperty == AnimationProperty.CameraSpherePositionZ)
            {
                task.BeginValue = CameraSpherePositionZ;
                task.CurrentValue = CameraSpherePositionZ;
            }
            else if (task.AnimationProperty == AnimationProperty.CameraSphereYaw)
            {
                task.BeginValue = CameraSphereYaw;
                task.CurrentValue = CameraSphereYaw;
            }
            else if (task.AnimationProperty == AnimationProperty.CameraSphereScale)
            {
                task.BeginValue = CameraSphereScale;
                task.CurrentValue = CameraSphereScale;
            }
            else if (task.AnimationProperty == AnimationProperty.CameraSpherePitch)
            {
                // A pitch below 180 is raised by 360 before it becomes the start value, and this
                // write raises ViewPortChangedEvent. Example: pitch 90 becomes 450, so a move to
                // the default 255 runs from 450 down to 255.
                if (CameraSpherePitch < 180)
                {
                    CameraSpherePitch += 360;
                }
                task.BeginValue = CameraSpherePitch;
                task.CurrentValue = CameraSpherePitch;
            }
        }

        /// <summary>
        /// Copies each task's CurrentValue into its matching property; a task whose property
        /// matches no branch changes nothing.
        /// </summary>
        private void UpdateAnimationResult(AnimationTask task)
        {
            if (task.AnimationProperty == AnimationProperty.CameraSpherePositionX)
            {
                CameraSpherePositionX = task.CurrentValue;
            }
            else if (task.AnimationProperty == AnimationProperty.CameraSpherePositionY)
            {
                CameraSpherePositionY = task.CurrentValue;
            }
            else if (task.AnimationProperty == AnimationProperty.CameraSpherePositionZ)
            {
                CameraSpherePositionZ = task.CurrentValue;
            }
            else if (task.AnimationProperty == AnimationProperty.CameraSphereYaw)
            {
                CameraSphereYaw = task.CurrentValue;
            }
            else if (task.AnimationProperty == AnimationProperty.CameraSphereScale)
            {
                CameraSphereScale = task.CurrentValue;
            }
            else if (task.AnimationProperty == AnimationProperty.CameraSpherePitch)
            {
                CameraSpherePitch = task.CurrentValue;
            }
        }


        #endregion
    }
}
