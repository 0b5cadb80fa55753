// Stand-in for 2D Toolkit (tk2d): sprites, sliced sprites, text meshes, sprite collections and the
// static sprite batcher, written from the calls in src/. Nothing is drawn; a sprite keeps its
// sprite id, colour, scale and size (in world units, set by the host or by its collection), so
// GetBounds answers real local bounds.
using System.Collections.Generic;
using UnityEngine;

// A sprite of a collection: its name and its untrimmed size in world units (the host fills these).
public class tk2dSpriteDefinition
{
	public string name;
	public Vector2 size;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();

	// The sprite's index in the collection, -1 when it has no sprite of that name.
	public int GetSpriteIdByName(string name) { return spriteDefinitions.FindIndex(d => d.name == name); }
}

// How many world units a texture pixel covers: a texture targetHeight pixels high fills an
// orthographic camera of size orthoSize (2 * orthoSize units high).
public class tk2dSpriteCollectionSize
{
	internal float unitsPerPixel;
	public static tk2dSpriteCollectionSize Explicit(float orthoSize, float targetHeight)
	{
		return new tk2dSpriteCollectionSize { unitsPerPixel = 2 * orthoSize / targetHeight };
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	// Untrimmed size of the current sprite in world units before scale.
	public Vector2 size;
	// Centre of the mesh relative to the object's origin (the sprite's anchor), before scale.
	public Vector2 offset;
	int id;

	public tk2dSpriteCollectionData Collection { get; set; }
	public int spriteId { get { return id; } set { SetSprite(value); } }

	// A sprite has a mesh renderer, as in Unity.
	void Awake() { tk2dRendering.Ensure(gameObject); }

	// Switches to the collection's sprite of that name; false when there is none.
	public bool SetSprite(string name)
	{
		int i = Collection == null ? -1 : Collection.GetSpriteIdByName(name);
		if (i < 0) return false;
		SetSprite(i);
		return true;
	}

	public void SetSprite(int newSpriteId)
	{
		id = newSpriteId;
		if (Collection != null && id >= 0 && id < Collection.spriteDefinitions.Count && Collection.spriteDefinitions[id].size != Vector2.zero)
			size = Collection.spriteDefinitions[id].size;
	}

	protected virtual Vector2 MeshSize { get { return size; } }

	// Local-space bounds of the mesh: sprite size and anchor offset times the sprite's scale (not
	// the transform's).
	public Bounds GetBounds() { return new Bounds(Vector3.Scale(offset, scale), Vector3.Scale(MeshSize, scale)); }
	public Bounds GetUntrimmedBounds() { return GetBounds(); }

	// A new object with a sprite of type T showing the region of the texture, in a new one-sprite
	// collection (an object of its own). The anchor is taken as the region's centre.
	public static GameObject CreateFromTexture<T>(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor) where T : tk2dBaseSprite
	{
		string name = texture.name ?? "";
		tk2dSpriteCollectionData data = new GameObject(name + " Collection").AddComponent<tk2dSpriteCollectionData>();
		data.spriteDefinitions.Add(new tk2dSpriteDefinition { name = name, size = new Vector2(region.width, region.height) * size.unitsPerPixel });
		GameObject go = new GameObject(name);
		T sprite = go.AddComponent<T>();
		sprite.Collection = data;
		sprite.SetSprite(0);
		return go;
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	// Size of the sliced mesh in world units before scale.
	public Vector2 dimensions { get; set; }
	protected override Vector2 MeshSize { get { return dimensions; } }
}

public class tk2dTextMesh : MonoBehaviour
{
	public Color color = Color.white;
	void Awake() { tk2dRendering.Ensure(gameObject); }
}

public class tk2dBatchedSprite
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public Matrix4x4 relativeMatrix = Matrix4x4.identity;
}

// Many sprites drawn as one mesh. The stand-in draws nothing, so Build only keeps the list.
public class tk2dStaticSpriteBatcher : MonoBehaviour
{
	[System.Flags] public enum Flags { GenerateCollider = 1 }
	public tk2dBatchedSprite[] batchedSprites;
	Flags flags = Flags.GenerateCollider;

	void Awake() { tk2dRendering.Ensure(gameObject); }
	public void SetFlag(Flags flag, bool on) { flags = on ? flags | flag : flags & ~flag; }
	public void Build() { }
}

static class tk2dRendering
{
	internal static void Ensure(GameObject go) { if (go.GetComponent<Renderer>() == null) go.AddComponent<MeshRenderer>(); }
}
