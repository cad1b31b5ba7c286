/*
 * Drives a scene of named entities through a shared GL provider. Each Render runs queued tasks,
 * updates rendered entities, then flattens the tree under Root into a pooled array of instances
 * with accumulated world transforms. Each instance records its parent, depth and the index just
 * past its subtree, so the render and hit-test loops can skip a whole subtree in one step. For
 * every camera instance, lights are passed to Shader in that camera's view space and solid models
 * are drawn twice, without and then with blending. PerformHitTest reuses the last flattening and
 * draws models into the offscreen framebuffer that ViewportChanged builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OGLEngine.Math;
using OGLEngine.Native;
using Entity = OGLEngine.Entities.Entity;
using Model = OGLEngine.Entities.Model;

namespace OGLEngine
{
	public sealed class Engine : IDisposable
	{
		/// <summary>
		/// One node of the flattened tree. Pooled objects are reused each frame, so every field is
		/// overwritten rather than cleared. NextSibling is the index right after this node's last
		/// descendant.
		/// </summary>
		class InstancedEntity
		{
			internal Entity Entity;
			internal int Parent;
			internal int Level;
			internal int NextSibling;
			internal readonly Matrix4D Transform = new Matrix4D();
		}

		/// <summary>
		/// Each value indexes entitiesGrouped, whose length is taken from the number of values.
		/// </summary>
		enum EGroup : uint
		{
			RENDER, HITTEST, CAMERA
		}

		/// <summary>
		/// Upper bound for hit-test ids; htStartId wraps back to 1 when the next pass would go past
		/// it.
		/// </summary>
		const int MAX_HITTEST_ID = 100000;
		public const int
			MAX_AMBIENT_LIGHTS = 8,
			MAX_PARALLEL_LIGHTS = 8,
			MAX_POINT_LIGHTS = 8;
		public const bool USE_SCISSOR_TEST_ON_CLEAR = true;

		/// <summary>
		/// Static, so every Engine and entity shares the provider set by the most recently
		/// constructed Engine.
		/// </summary>
		internal static IGLProvider GL { get; private set; }
		static TextWriter textWriter;

		readonly IDictionary<string, Entity> entities = new Dictionary<string, Entity>();
		readonly LinkedList<Entity>[] entitiesGrouped = new LinkedList<Entity>[Enum.GetValues(typeof(EGroup)).Length];
		readonly Entity root;
		readonly ObjectPool<InstancedEntity> instancedEntities = new ObjectPool<InstancedEntity>();
		readonly LinkedList<InstancedEntity> instancedLights = new LinkedList<InstancedEntity>();
		readonly LinkedList<InstancedEntity> instancedCameras = new LinkedList<InstancedEntity>();
		readonly LinkedList<Triangle> triangles = new LinkedList<Triangle>();
		readonly LinkedList<Triangle> trianglesFinished = new LinkedList<Triangle>();
		readonly ISet<Transition> transitions = new HashSet<Transition>();
		readonly Random nameRand = new Random();
		readonly Matrix4D identity = new Matrix4D();

		bool initialized;
		int defaultTexture;

		int vpWidth, vpHeight;
		/// <summary>
		/// htStartId moves forward after each hit test, so consecutive tests write different id
		/// ranges.
		/// </summary>
		int htFbo, htRbo, htTexture, htStartId = 1;
		Model[] htModels = new Model[1];

		int frameCount;
		double time;
		/// <summary>
		/// Ring of frame counts used by TimeChanged to derive Fps.
		/// </summary>
		readonly int[] fpsCounter = new int[10];

		public readonly ITaskProcessor TaskProcessor;

		public bool InvertX, InvertY, UseScissorTestOnClear;

		public int Fps { get; private set; }
		public readonly Matrix4D Projection = new Matrix4D();
		public readonly Vector3D BackColor = new Vector3D(0.0f, 0.0f, 0.0f);

		public Engine(IGLProvider glProvider, ITaskProcessor tp, TextWriter tw = null)
		{
			for(var i = 0; i < entitiesGrouped.Length; i++)
				entitiesGrouped[i] = new LinkedList<Entity>();

			root = new Entity("root", this);

			GL = glProvider;
			TaskProcessor = tp;
			textWriter = tw;
		}

		/// <summary>
		/// Enumerates a copy, so a transition whose Dispose calls RemoveTransition does not change
		/// the set being enumerated.
		/// </summary>
		public void Dispose()
		{
			var copy = new HashSet<Transition>(transitions);

			foreach(var t in copy)
				t.Dispose();
		}

		/// <summary>
		/// Replaces the hit-test framebuffer at the current viewport size: a 24-bit depth
		/// renderbuffer and a float RGBA colour texture. Deleting object 0 on the first call is
		/// ignored by OpenGL, and all bindings are reset to 0 at the end.
		/// </summary>
		void CreateFbo()
		{
			GL.ActiveTexture(GLEnum.TEXTURE1);

			GL.DeleteFramebuffer(htFbo);
			GL.DeleteRenderbuffer(htRbo);
			GL.DeleteTexture(htTexture);

			htFbo = GL.GenFramebuffer();
			GL.BindFramebuffer(GLEnum.FRAMEBUFFER, htFbo);

			htRbo = GL.GenRenderbuffer();
			GL.BindRenderbuffer(GLEnum.RENDERBUFFER, htRbo);
			GL.RenderbufferStorage(GLEnum.RENDERBUFFER, GLEnum.DEPTH_COMPONENT24, vpWidth, vpHeight);

			htTexture = GL.GenTexture();
			GL.BindTexture(GLEnum.TEXTURE_2D, htTexture);
			GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_MIN_FILTER, 9728);
			GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_MAG_FILTER, 9728);
			GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_BASE_LEVEL, 0);
			GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_MAX_LEVEL, 0);
			// A null data pointer allocates storage without uploading pixels.
			GL.TexImage2D(GLEnum.TEXTURE_2D, 0, GLEnum.RGBA32F, vpWidth, vpHeight, 0, GLEnum.RGBA, GLEnum.FLOAT, IntPtr.Zero);

			GL.FramebufferRenderbuffer(GLEnum.FRAMEBUFFER, GLEnum.DEPTH_ATTACHMENT, GLEnum.RENDERBUFFER, htRbo);
			GL.FramebufferTexture2D(GLEnum.FRAMEBUFFER, GLEnum.COLOR_ATTACHMENT0, GLEnum.TEXTURE_2D, htTexture, 0);

			GL.BindFramebuffer(GLEnum.FRAMEBUFFER, 0);
			GL.BindRenderbuffer(GLEnum.RENDERBUFFER, 0);
			GL.BindTexture(GLEnum.TEXTURE_2D, 0);
		}

		/// <summary>
		/// Runs lazily on the first Render, so a GL context must be current by then. Creates the
		/// 1x1 white luminance texture exposed as DefaultTexture.
		/// </summary>
		void Initialize()
		{
			defaultTexture = GL.GenTexture();
			GL.BindTexture(GLEnum.TEXTURE_2D, defaultTexture);
			GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_MIN_FILTER, 9728);
			GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_MAG_FILTER, 9728);
			GL.TexImage2D<byte>(GLEnum.TEXTURE_2D, 0, GLEnum.LUMINANCE, 1, 1, 0, GLEnum.LUMINANCE, GLEnum.UNSIGNED_BYTE, new byte[] { 255 });

			GL.ClearDepth(1.0f);
			GL.BlendFunc(GLEnum.SRC_ALPHA, GLEnum.ONE_MINUS_SRC_ALPHA);
			GL.Enable(GLEnum.DEPTH_TEST);

			initialized = true;
		}

		/// <summary>
		/// Returns null for an unknown name instead of throwing.
		/// </summary>
		public Entity this[string name]
		{
			get
			{
				Entity e;

				entities.TryGetValue(name, out e);
				return e;
			}
		}

		public Entity Root
		{
			get { return root; }
			set { }
		}

		internal int DefaultTexture
		{
			get
			{
				return defaultTexture;
			}
		}

		public int FrameCount
		{
			get { return frameCount; }
		}

		/// <summary>
		/// Call this on every resize: it sets the GL viewport and rebuilds the hit-test framebuffer
		/// at the new size.
		/// </summary>
		public void ViewportChanged(int width, int height)
		{
			vpWidth = width;
			vpHeight = height;
			GL.Viewport(0, 0, vpWidth, vpHeight);
			CreateFbo();
		}

		/// <summary>
		/// Adding the same instance again does nothing, while a different entity with a taken name
		/// throws. Only cameras are grouped here; render and hit-test membership have their own
		/// methods.
		/// </summary>
		internal void AddEntity(Entity entity)
		{
			if(entities.ContainsKey(entity.Name))
			{
				if(entities[entity.Name] != entity)
					throw new EngineException("An entity with the name '" + entity.Name + "' already exists");
			}
			else
			{
				entities.Add(entity.Name, entity);

				switch(entity.Type)
				{
					case EntityType.CAMERA:
						entitiesGrouped[(int) EGroup.CAMERA].AddLast(entity);
						break;
				}
			}
		}

		internal static void Print(string s)
		{
			if(textWriter != null)
				textWriter.WriteLine(s);
		}

		internal void AddEntityForHitTest(Entity entity)
		{
			entitiesGrouped[(int) EGroup.HITTEST].AddLast(entity);
		}

		internal void RemoveEntityForHitTest(Entity entity)
		{
			entitiesGrouped[(int) EGroup.HITTEST].Remove(entity);
		}

		internal void AddEntityForRendering(Entity entity)
		{
			entitiesGrouped[(int)EGroup.RENDER].AddLast(entity);
		}

		internal void RemoveEntityForRendering(Entity entity)
		{
			entitiesGrouped[(int)EGroup.RENDER].Remove(entity);
		}

		/// <summary>
		/// Resets per-frame state, flattens from Root with the identity matrix, then gives the root
		/// a NextSibling equal to the pool size so skipping it ends a loop. Throws if a camera is
		/// reached more than once, because each camera needs a single world transform.
		/// </summary>
		void InstanceEntities()
		{
			instancedEntities.Reset();
			instancedLights.Clear();
			instancedCameras.Clear();

			foreach(var e in entities.Values)
				e.ResetInstanceCount();

			InstanceEntities(0, Root, 0, identity);
			instancedEntities[0].NextSibling = instancedEntities.Size;

			foreach(var c in entitiesGrouped[(int)EGroup.CAMERA])
			{
				if(c.InstanceCount > 1)
					throw new EngineException("A camera may appear only once in the entity tree");
			}
		}

		/// <summary>
		/// Pre-order walk: this node's index is the pool size before it is taken. After each
		/// child's recursion, that child's NextSibling becomes the new pool size. Example: root
		/// with children A (child A1) and B gives indices 0,1,2,3, with A1 and A next 3 and B next
		/// 4. The world transform is the parent's accumulated matrix multiplied by the entity's
		/// own.
		/// </summary>
		void InstanceEntities(int parent, Entity entity, int level, Matrix4D curTransform)
		{
			int id = instancedEntities.Size, next;
			InstancedEntity ie = instancedEntities.GetObject();

			entity.IncrementInstanceCount();

			ie.Entity = entity;
			ie.Parent = parent;
			ie.Level = level;
			ie.NextSibling = -1;

			ie.Transform.Assign(curTransform);
			ie.Transform.MultWithMatrix(entity.Transform);

			switch(entity.Type)
			{
				case EntityType.LIGHT_AMBIENT:
				case EntityType.LIGHT_PARALLEL:
				case EntityType.LIGHT_POINT:
					instancedLights.AddLast(ie);
					break;

				case EntityType.CAMERA:
					instancedCameras.AddLast(ie);
					break;
			}

			foreach(var c in entity.Children)
			{
				next = instancedEntities.Size;
				InstanceEntities(id, c, level + 1, ie.Transform);
				instancedEntities[next].NextSibling = instancedEntities.Size;
			}
		}

		/// <summary>
		/// An entity that is not rendered hides its whole subtree: i jumps to NextSibling-1, which
		/// the loop increment turns into NextSibling. Only solid models that are Ready are drawn,
		/// once per pass flag.
		/// </summary>
		void RenderSolidModels(Matrix4D cameraTransform, bool transparent)
		{
			for(int i = 0; i < instancedEntities.Size; i++)
			{
				var ie = instancedEntities[i];

				if(!ie.Entity.Rendered)
				{
					i = ie.NextSibling - 1;
					continue;
				}

				if(ie.Entity.Type == EntityType.MODEL_SOLID)
				{
					var m = (Entities.SolidModel) ie.Entity;

					if(m.Ready)
						m.Render(cameraTransform, ie.Transform, transparent);
				}
			}
		}

		/// <summary>
		/// Each triangle is compared with those already placed, and the Behind lists record the
		/// order. An UNKNOWN relation is treated like B_BEHIND_A. Drawing happens with face culling
		/// off and blending on.
		/// </summary>
		void RenderTransparentTriangles()
		{
			foreach(var t in triangles)
			{
				foreach(var f in trianglesFinished)
				{
					switch(Triangle.GetTriangleRelation(this, t, f))
					{
						case Relation.A_BEHIND_B:
							f.Behind.Add(t);
							break;

						case Relation.B_BEHIND_A:
						case Relation.UNKNOWN:
							t.Behind.Add(f);
							break;
					}
				}

				trianglesFinished.AddLast(t);
			}

			GL.Disable(GLEnum.CULL_FACE);
			GL.Enable(GLEnum.BLEND);

			foreach(var t in triangles)
				t.Render();

			GL.Disable(GLEnum.BLEND);
		}

		/// <summary>
		/// Uses the instancing from the last Render. The scissor limits drawing to the one
		/// requested pixel. Models draw with ObjectId = htStartId + index, and an entity with
		/// HitTest off skips its subtree. The pixel's alpha carries the id (0 = cleared, no hit)
		/// and its first three floats become Point. Example: htStartId 201, alpha 206 gives
		/// instance 5. The returned Path starts empty with capacity Level+1.
		/// </summary>
		public HitTestResult PerformHitTest(int x, int y)
		{
			if(InvertX)
				x = vpWidth - x - 1;

			if(InvertY)
				y = vpHeight - y - 1;

			if(htStartId + instancedEntities.Size > MAX_HITTEST_ID)
				htStartId = 1;

			var c = new float[4];

			GL.BindFramebuffer(GLEnum.FRAMEBUFFER, htFbo);
			GL.ClearColor(0.0f, 0.0f, 0.0f, 0.0f);
			GL.Clear(GLMask.DEPTH_BUFFER_BIT | GLMask.COLOR_BUFFER_BIT);
			GL.Scissor(x, y, 1, 1);
			GL.Enable(GLEnum.SCISSOR_TEST);

			for(var i = 0; i < instancedEntities.Size; i++)
			{
				var ie = instancedEntities[i];

				if(!ie.Entity.HitTest)
				{
					i = ie.NextSibling - 1;
					continue;
				}

				var m = ie.Entity as Model;

				if(m != null)
				{
					Shader.ObjectId = htStartId + i;
					m.RenderHitTest(ie.Transform);
				}
			}

			GL.Disable(GLEnum.SCISSOR_TEST);
			GL.ReadBuffer(GLEnum.COLOR_ATTACHMENT0);
			GL.ReadPixels(x, y, 1, 1, GLEnum.RGBA, GLEnum.FLOAT, c);
			GL.BindFramebuffer(GLEnum.FRAMEBUFFER, 0);

			var ie2 = (int)c[3] == 0 ? null : instancedEntities[(int)c[3] - htStartId];
			var result = new HitTestResult(ie2 != null ? (Model) ie2.Entity : null, new Vector3D(c), ie2 != null ? new List<Entity>(ie2.Level + 1) : null);

			htStartId += instancedEntities.Size;

			return result;
		}

		/// <summary>
		/// The order matters: Initialize before any GL use, tasks and Update before instancing, and
		/// instancing before cameras and lights are read.
		/// </summary>
		public void Render()
		{
			Entities.Camera camera;
			var invProjView = new Matrix4D();
			var lightTrans = new Matrix4D();

			if(!initialized)
				Initialize();

			TaskProcessor.Run();

			foreach(var e in entities.Values)
			{
				if(e.Rendered)
					e.Update();
			}

			// Instance entities - computes final transformations for this frame and groups like entities of interest together
			InstanceEntities();

			// Render every active camera
			foreach(var ic in instancedCameras)
			{
				camera = (Entities.Camera) ic.Entity;
				camera.Activate();

				// M = Cv^-1 * Mi   (CameraView * ModelInstance)
				invProjView.Assign(ic.Transform).Invert();
				Shader.NewFrame();

				// Instance lights
				foreach(var il in instancedLights)
				{
					// L = Cv^-1 * Li   (CameraView * LightInstance)
					lightTrans.Assign(invProjView).MultWithMatrix(il.Transform);
					Shader.AddLight((Entities.Light) il.Entity, lightTrans);
				}

				// Render pass 1 - solid models
				triangles.Clear();
				trianglesFinished.Clear();
				Triangle.ResetTrianglePool(this);
				Shader.MatProjection.Assign(camera.Projection);

				if(UseScissorTestOnClear)
					GL.Enable(GLEnum.SCISSOR_TEST);

				GL.ClearColor(BackColor.X, BackColor.Y, BackColor.Z, 1.0f);
				GL.Clear(GLMask.DEPTH_BUFFER_BIT | GLMask.COLOR_BUFFER_BIT);
				GL.Disable(GLEnum.SCISSOR_TEST);

				RenderSolidModels(invProjView, false);

				GL.Enable(GLEnum.BLEND);
				RenderSolidModels(invProjView, true);
				GL.Disable(GLEnum.BLEND);
			}

			GL.Finish();
			frameCount++;
		}

		internal void AddTransition(Transition transition)
		{
			transitions.Add(transition);
		}

		internal void RemoveTransition(Transition transition)
		{
			transitions.Remove(transition);
		}

		/// <summary>
		/// Enumerates the live set, so Update must not add or remove transitions or the HashSet
		/// enumeration throws.
		/// </summary>
		public void UpdateTransitions(double time)
		{
			foreach(var t in transitions)
				t.Update(time);
		}

		/// <summary>
		/// Both samples are whole seconds times 10, so they change only when time crosses a second.
		/// Example: 0.9 to 1.2 gives 0 and 10, fills slots 1 to 9, sets Fps to frames since slot 0
		/// was stored, then restores slot 0.
		/// </summary>
		public void TimeChanged(double delta)
		{
			var curSec = (int) System.Math.Truncate(System.Math.Truncate(time) * 10);

			time += delta;

			var newSec = (int) System.Math.Truncate(System.Math.Truncate(time) * 10);

			if(curSec == newSec)
				return;

			for(var i = curSec + 1; i < newSec; i++)
				fpsCounter[i % 10] = FrameCount;

			Fps = FrameCount - fpsCounter[newSec % 10];
			fpsCounter[newSec % 10] = FrameCount;
		}

		/// <summary>
		/// Draws names from 1 to 32766 until one is not yet registered.
		/// </summary>
		public string GenRandomName()
		{
			string rn;

			do
				rn = "Entity_" + nameRand.Next(1, 32767);
			while(entities.ContainsKey(rn));

			return rn;
		}
	}
}
