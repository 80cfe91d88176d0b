/*
 * Builds a single textured quad mesh on this GameObject, sized from a texture's pixel size at 100
 * pixels per unit. Settings come either from inspector fields, with the mesh built in Start when
 * isStartCreate_ is set, or from SettingInfo followed by an explicit CreatePolygonMesh call. The
 * base and scaled sizes are exposed through worldSize_ and polygonSize_.
 */
using UnityEngine;

public class CmpPolygonMeshCreator : MonoBehaviour
{
	// -----------------------------------
	// Property
	// -----------------------------------
	public bool isStartCreate_;
	public MeshRenderer meshRenderer_ { get; private set; }	//! メッシュレンダラー
	
	// -----------------------------------
	// Public Field
	// -----------------------------------
	public bool isTextureLoop_;							//! テクスチャをループさせるか
	public Material material_;							//! マテリアル
	public Vector2 textureSize_;						//! テクスチャのサイズ
	public Vector2 size_;								//! クワッドのサイズ
	public Vector2 worldSize_ { get; private set; }		//! ワールドでのクワッドのサイズ
	public Vector3 polygonSize_ { get; private set; }	//! ポリゴンサイズ
	public float scale_;								//! クワッドのスケール
	public Color color_;								//! クワッドの情報
	public Vector2 textureUv_;							//! UVの情報
	
	// -----------------------------------
	// Public Function
	// -----------------------------------
	private void OnDestroy()
	{
		material_ = null;
		meshFilter_ = null;
		meshRenderer_ = null;
		mesh_ = null;
	}

	private void Start()
	{
		if(isStartCreate_)
		{
			CreatePolygonMesh();
		}
	}
	
	private void Update()
	{

	}
	
	public void SettingInfo(
		Material _material,
		Vector2 _textureSize,
		Vector2 _size,
		Vector2 _textureUv,
		float _scale,
		Color _color,
		bool _isTextureLoop)
	{
		// Clearing the flag stops Start from building the mesh, so the caller must call
		// CreatePolygonMesh after this.
		isStartCreate_ = false;
		material_ = _material;
		textureSize_ = _textureSize;
		size_ = _size;
		textureUv_ = _textureUv;
		scale_ = _scale;
		color_ = _color;
		isTextureLoop_ = _isTextureLoop;
	}
	
	public void CreatePolygonMesh()
	{
		CreatePolygonMesh(size_, scale_);
	}
	
	// -----------------------------------
	// Private Function
	// -----------------------------------
	private void CreatePolygonMesh(Vector2 _size, float _scale)
	{
		
		meshFilter_ = gameObject.AddComponent<MeshFilter>();
		meshRenderer_ = gameObject.AddComponent<MeshRenderer>();
		mesh_ = new Mesh();
		
		Vector3[] vertices = new Vector3[4];	// 頂点配列生成
		Vector2[] uv = new Vector2[4];			// テクスチャ配列生成
		int[] tri = new int[6];					// 参照頂点配置
		
		// テクスチャのサイズから単位ピクセルを出す
		float radius_x = textureSize_.x / 100;	//textureSize_.xピクセルの横幅をユニティ上での半径 x100の位置に四角を作る
		float radius_y = textureSize_.y / 100;	//textureSize_.yピクセルの縦幅をユニティ上での半径 x100の位置に四角を作る
		
		// 四角形の既定の大きさを保存
		worldSize_ = new Vector2(radius_x, radius_y);
		
		// 各座標の設定
		radius_x = radius_x * _size.x * _scale;
		// Example: a 256x128 texture gives worldSize_ 2.56x1.28; with size_ (2,1) and scale_ 0.5,
		// the quad becomes 2.56x0.64.
		radius_y = radius_y * _size.y * _scale;
		
		polygonSize_ = new Vector3(radius_x, radius_y, 0);
		
		// Vertices are centered on the object origin: 0 is top-left, 1 bottom-left, 2 bottom-right
		// and 3 top-right.
		vertices[0] = new Vector3(-0.5f * radius_x, 0.5f * radius_y, 0);
		vertices[1] = new Vector3(-0.5f * radius_x, -0.5f * radius_y, 0);
		vertices[2] = new Vector3(0.5f * radius_x, -0.5f * radius_y, 0);
		vertices[3] = new Vector3(0.5f * radius_x, 0.5f * radius_y, 0);
        
		// テクスチャUV座標の設定
		if(isTextureLoop_)
		{
			// With looping, the UVs run past 1 so that the texture can repeat size_ times along
			// each axis, for example 0..2 for size_.x 2. Without looping, the texture is stretched
			// once over the quad.
			radius_x = 1.0f * _size.x;
			radius_y = 1.0f * _size.y;
		}
		else
		{
			radius_x = 1.0f;
			radius_y = 1.0f;
		}
		
		uv[0] = new Vector2(0, radius_y);
		uv[1] = new Vector2(0, 0);
		uv[2] = new Vector2(radius_x, 0);
		uv[3] = new Vector3(radius_x, radius_y);
        
		// 三角形を作る順番
		tri[0] = 2;
		tri[1] = 1;
		tri[2] = 0;
		tri[3] = 0;
		tri[4] = 3;
		tri[5] = 2;
		
		mesh_.vertices = vertices;
		mesh_.uv = uv;
		mesh_.triangles = tri;
		mesh_.RecalculateNormals();
		mesh_.RecalculateBounds();
		meshFilter_.sharedMesh = mesh_;
		meshFilter_.sharedMesh.name = "myMesh";
		meshRenderer_.material = material_;
        
		Color col = color_;
		
		meshRenderer_.material.color = col;
	}

	// -----------------------------------
	// Field
	// -----------------------------------
	private MeshFilter meshFilter_;	//! メッシュフィルタ
	private Mesh mesh_;				//! メッシュ
};
/**
 * EOF
 */
