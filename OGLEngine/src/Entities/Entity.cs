/*
 * Scene-graph node owned by one Engine, holding child entities, a transform, front and back
 * colours, an optional texture and a cached bounding box. The box lives in a BufferedValue that
 * recomputes through ComputeBoundingBox after InvalidateBoundingBox, which every change to the
 * children calls. Construction registers the entity with the engine and, through the Rendered and
 * HitTest setters, with its render and hit-test sets. Align, ScaleTo and their combined forms
 * reset Transform to identity and then derive a translation or scale from the cached box. Static
 * helpers wrap entities in new group nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OGLEngine.Math;
using OGLEngine.Util;

namespace OGLEngine.Entities
{
  public class Entity
  {
    private readonly Engine engine;

    private readonly IList<Entity> children = new List<Entity>();
    private readonly BufferedValue<Rect3D> bBox;

    /// <summary>
    /// Both flags start false, so the constructors' assignments of true pass the setters' change
    /// check and actually register the entity with the engine.
    /// </summary>
    private bool rendered;
    private bool hitTest;

    public readonly string Name;
    public readonly EntityType Type;
    public readonly Matrix4D Transform = new Matrix4D();
    public Texture Texture;
    public readonly Vector4D FrontColor = new Vector4D(1.0f, 1.0f, 1.0f, 1.0f);
    public readonly Vector4D BackColor = new Vector4D(0.0f, 0.0f, 0.0f, 0.0f);

    public int InstanceCount { get; private set; }

    protected Entity(EntityType type, Engine engine)
    {
      if (engine == null)
        throw new ArgumentNullException("No engine specified");
      this.engine = engine;

      // The name is generated by the engine; the other constructor stores the caller's name as
      // given.
      Name = engine.GenRandomName();
      Type = type;
      Rendered = true;
      HitTest = true;
      bBox = new BufferedValue<Rect3D>(new Rect3D(), new Rect3D(), ComputeBoundingBox, AssignBoundingBox);

      engine.AddEntity(this);
    }

    protected Entity(EntityType type, Engine engine, string name)
    {
      if (engine == null)
        throw new ArgumentNullException("No engine specified");
      this.engine = engine;

      Name = name;
      Type = type;
      Rendered = true;
      HitTest = true;
      bBox = new BufferedValue<Rect3D>(new Rect3D(), new Rect3D(), ComputeBoundingBox, AssignBoundingBox);

      engine.AddEntity(this);
    }

    /// <summary>
    /// For each axis, picks the box's minimum, centre or maximum coordinate and translates by its
    /// negation. For example, MINIMUM on X with X1 = 2 shifts X by −2. An alignment value matched
    /// by no case leaves that axis at 0.
    /// </summary>
    private Entity AlignImmediately(Alignment alignX, Alignment alignY, Alignment alignZ)
    {
      Rect3D rect = bBox.Value;
      float x = 0.0f;
      float y = 0.0f;
      float z = 0.0f;

      switch (alignX)
      {
        case Alignment.MINIMUM:
          x = rect.X1;
          break;
        case Alignment.CENTER:
          x = rect.CX;
          break;
        case Alignment.MAXIMUM:
          x = rect.X2;
          break;
      }
      switch (alignY)
      {
        case Alignment.MINIMUM:
          y = rect.Y1;
          break;
        case Alignment.CENTER:
          y = rect.CY;
          break;
        case Alignment.MAXIMUM:
          y = rect.Y2;
          break;
      }
      switch (alignZ)
      {
        case Alignment.MINIMUM:
          z = rect.Z1;
          break;
        case Alignment.CENTER:
          z = rect.CZ;
          break;
        case Alignment.MAXIMUM:
          z = rect.Z2;
          break;
      }

      Transform.Translate(-x, -y, -z);

      return this;
    }

    private void AssignBoundingBox(ref Rect3D src, ref Rect3D dst)
    {
      dst.Assign(src);
    }

    private Entity CenterImmediately()
    {
      var bBoxValue = bBox.Value;
      Transform.Translate(-bBoxValue.CX, -bBoxValue.CY, -bBoxValue.CZ);
      return this;
    }

    /// <summary>
    /// Starts from an inverted maximal rect and grows it to include each child's cached box. The
    /// result is then run through this entity's Transform. Model extends this with its own mesh
    /// bounds.
    /// </summary>
    protected virtual void ComputeBoundingBox(ref Rect3D rect)
    {
      rect.ToMaxRectInverted();
      foreach (Entity currEntity in children)
        rect.EnlargeTo(currEntity.bBox.Value);
      Transform.ApplyToRect(rect);
    }

    /// <summary>
    /// With keepRatio, one uniform factor is extend divided by the largest extent (maxToExtend) or
    /// the smallest. A 4×2×1 box with extend 2 gets 0.5 or 2. Without it, each axis is scaled
    /// separately, so a zero extent on an axis gives an infinite factor there.
    /// </summary>
    private Entity ScaleToImmediately(float extend, bool keepRatio, bool maxToExtend)
    {
      Rect3D rect = bBox.Value;
      float dx = rect.DX;
      float dy = rect.DY;
      float dz = rect.DZ;

      if (keepRatio)
      {
        float scale = maxToExtend ? System.Math.Max(System.Math.Max(dx, dy), dz) : System.Math.Min(System.Math.Min(dx, dy), dz);
        Transform.Scale(extend / scale);
      }
      else
      {
        Transform.Scale(extend / dx, extend / dy, extend / dz);
      }

      return this;
    }

    protected void InvalidateBoundingBox()
    {
      bBox.Invalidate();
    }

    /// <summary>
    /// Falls back to the engine's default texture while no texture is set or the set one is not
    /// Ready, so render code always receives some id.
    /// </summary>
    protected int TextureId
    {
      get
      {
        if (Texture == null)
          return engine.DefaultTexture;
        if (!Texture.Ready)
          return engine.DefaultTexture;
        return Texture.Id;
      }
    }

    /// <summary>
    /// Returns a new list on every call, so changes to it do not affect the node's own children.
    /// </summary>
    internal IList<Entity> Children => new List<Entity>(children);

    internal void IncrementInstanceCount()
    {
      InstanceCount++;
    }

    internal void ResetInstanceCount()
    {
      InstanceCount = 0;
    }

    internal virtual void Update()
    {
    }

    public Engine Engine => engine;

    public Rect3D BoundingBox => bBox.ValueCopy;

    /// <summary>
    /// Assigning the current value does nothing. A change adds the entity to, or removes it from,
    /// the engine's hit-test set.
    /// </summary>
    public bool HitTest
    {
      get
      {
        return hitTest;
      }
      set
      {
        if (hitTest == value)
          return;
        hitTest = value;
        if (hitTest)
          Engine.AddEntityForHitTest(this);
        else
          Engine.RemoveEntityForHitTest(this);
      }
    }

    /// <summary>
    /// Same pattern as HitTest, applied to the engine's render set.
    /// </summary>
    public bool Rendered
    {
      get { return rendered; }
      set
      {
        if (rendered == value)
          return;
        rendered = value;
        if (rendered)
          Engine.AddEntityForRendering(this);
        else
          Engine.RemoveEntityForRendering(this);
      }
    }

    public Entity(Engine engine) : this(EntityType.NONE, engine)
    {
    }

    public Entity(string name, Engine engine) : this(EntityType.NONE, engine, name)
    {
    }

    /// <summary>
    /// Rejects a child from another engine. The same entity may be added more than once.
    /// Invalidating makes the next box read include the new child.
    /// </summary>
    public void AddChild(Entity entity)
    {
      if (engine != entity.engine)
        throw new EngineException("Parent and child entity belong to diffenrent engines");
      children.Add(entity);
      InvalidateBoundingBox();
    }

    public void AddChildren(IEnumerable<Entity> entities)
    {
      foreach (Entity entity in entities)
        AddChild(entity);
    }

    /// <summary>
    /// Transform is reset first, so repeated calls replace the previous alignment instead of
    /// stacking on it.
    /// </summary>
    public Entity Align(Alignment alignX, Alignment alignY, Alignment alignZ)
    {
      Transform.ToIdentity();
      return AlignImmediately(alignX, alignY, alignZ);
    }

    /// <summary>
    /// The scale is applied before the alignment translation.
    /// </summary>
    public Entity AlignAndScaleTo(Alignment alignX, Alignment alignY, Alignment alignZ, float extend, bool keepRatio = true, bool maxToExtend = true)
    {
      Transform.ToIdentity();
      ScaleToImmediately(extend, keepRatio, maxToExtend);
      AlignImmediately(alignX, alignY, alignZ);
      return this;
    }

    public Entity Center()
    {
      return Align(Alignment.CENTER, Alignment.CENTER, Alignment.CENTER);
    }

    public Entity CenterAndScaleTo(float extend, bool keepRatio = true, bool maxToExtend = true)
    {
      return AlignAndScaleTo(Alignment.CENTER, Alignment.CENTER, Alignment.CENTER, extend, keepRatio, maxToExtend);
    }

    /// <summary>
    /// Needs at least one entity, since the group takes its engine from the first one. An empty
    /// call fails at children[0].
    /// </summary>
    public static Entity GroupEntities(params Entity[] children)
    {
      return GroupEntities(children[0].Engine.GenRandomName(), children);
    }

    public static Entity GroupEntities(string name, params Entity[] children)
    {
      Entity group = new Entity(name, children[0].Engine);
      foreach (Entity child in children)
        group.AddChild(child);
      return group;
    }

    /// <summary>
    /// Prints depth-first, one line per node, indented by one tab per level.
    /// </summary>
    public void PrintTree(int level = 0)
    {
      Engine.Print(new string('\t', level) + Type + "  \"" + Name + "\"");
      foreach (Entity child in children)
        child.PrintTree(level + 1);
    }

    public void RemoveAllChildren()
    {
      children.Clear();
      InvalidateBoundingBox();
    }

    /// <summary>
    /// List.Remove drops only the first occurrence and ignores an entity that is not a child. The
    /// box is invalidated either way.
    /// </summary>
    public void RemoveChild(Entity entity)
    {
      if (engine != entity.engine)
        throw new EngineException("Parent and child entity belong to diffenrent engines");
      children.Remove(entity);
      InvalidateBoundingBox();
    }

    public void RemoveChildren(IEnumerable<Entity> entities)
    {
      foreach (Entity entity in entities)
        RemoveChild(entity);
    }

    public Entity ScaleTo(float extend, bool keepRatio = true, bool maxToExtend = true)
    {
      Transform.ToIdentity();
      return ScaleToImmediately(extend, keepRatio, maxToExtend);
    }

    public static Entity TransformEntity(Entity entity, Matrix4D transform)
    {
      return TransformEntity(entity.Engine.GenRandomName(), entity, transform);
    }

    /// <summary>
    /// The new parent carries the transform, and the wrapped entity's own Transform is left
    /// unchanged.
    /// </summary>
    public static Entity TransformEntity(string name, Entity entity, Matrix4D transform)
    {
      Entity group = new Entity(name, entity.Engine);
      group.AddChild(entity);
      group.Transform.Assign(transform);
      return group;
    }
  }
}
