/*
 * Recolours the child meshes, NGUI labels and NGUI sprites under this object to one of three
 * preset colours. Mesh colours are written as per-vertex colours on cloned meshes. Start,
 * SetColorMeshes and SelectColorMeshes share cached arrays, and whichever of them runs first
 * builds the clones. With ChangeColorAllTheTime set, Start applies ToColor once and the three
 * public setters return at once; otherwise colour changes happen only through those setters. Child
 * meshes that carry an MROverlayScale component are skipped in every mesh pass.
 */
using UnityEngine;

/// <summary>
/// 组件矫正模型颜色
/// 因为一些UI模型在建模时进行了特殊处理,需要调整颜色
/// </summary>
public class MRMeshColor : MonoBehaviour {
	
	/// <summary>
	/// When true, ToColor is applied in Start, and later calls to SetColorMeshes, SetColorUI and
	/// SelectColorMeshes are ignored.
	/// </summary>
	public bool ChangeColorAllTheTime = false;
	public Color FromColor = Color.white;  // 表示正常颜色,白色原图
	public Color OtherColor = new Color(0.5f , 0.5f , 0.5f , 1);  // 表示在OtherFolder中的icon和text颜色
	/// <summary>
	/// The default keeps full RGB and sets alpha to 0.5.
	/// </summary>
	public Color ToColor = new Color(1 , 1 , 1 , 0.5f);  // 表示要修改集合体的颜色,这个可能会发生改变

	/// <summary>
	/// Index i in _colorMeshFilters, _originalMeshes and _meshes refers to the same child. The
	/// three arrays are filled together and never rebuilt, so children added later are not picked
	/// up.
	/// </summary>
	private MeshFilter[] _colorMeshFilters;
	private Mesh[] _originalMeshes;
	private Mesh[] _meshes;

	private UISprite[] _colorSprites;
	private UILabel[] _colorLabels;

	private void Start () {
		if (ChangeColorAllTheTime) {
			if (_colorMeshFilters == null)
			{
				// The true argument includes inactive children, so hidden meshes are recoloured
				// too. The label and sprite lookups pass no such flag and find only active ones.
				_colorMeshFilters = gameObject.GetComponentsInChildren<MeshFilter>(true);
			}
			if (_originalMeshes == null)
			{
				_originalMeshes = new Mesh[_colorMeshFilters.Length];
				for (int i = 0; i < _colorMeshFilters.Length; i++)
				{
					_originalMeshes[i] = _colorMeshFilters[i].sharedMesh;
				}
			}
			if (_meshes == null)
			{
				_meshes = new Mesh[_colorMeshFilters.Length];
				for (int i = 0; i < _colorMeshFilters.Length; i++)
				{
					// Each child gets its own copy of its mesh before any colour is written, so
					// vertex colour changes do not alter the mesh asset that other objects may
					// use. _originalMeshes keeps the references to those assets.
					_meshes[i] = (Mesh)Instantiate(_originalMeshes[i]);
					_colorMeshFilters[i].sharedMesh = _meshes[i];
				}
			}
			for (int meshFilterIndex = 0; meshFilterIndex < _colorMeshFilters.Length; meshFilterIndex++)
			{
				if (_colorMeshFilters[meshFilterIndex].GetComponent<MROverlayScale>() == null)
				{
					// The array is sized to the vertex count so every vertex receives the same
					// colour.
					Color[] colors = new Color[_colorMeshFilters[meshFilterIndex].sharedMesh.vertices.Length];
					for (int j = 0; j < _colorMeshFilters[meshFilterIndex].sharedMesh.vertices.Length; j++)
					{
						colors[j] = ToColor;
					}
					_colorMeshFilters[meshFilterIndex].sharedMesh.colors = colors;
				}
			}
			if (_colorLabels == null)
			{
				_colorLabels = gameObject.GetComponentsInChildren<UILabel>();
			}
			if (_colorSprites == null)
			{
				_colorSprites = gameObject.GetComponentsInChildren<UISprite>();
			}
			if (_colorLabels != null)
			{
				for (int j = 0; j < _colorLabels.Length; j++)
				{
					_colorLabels[j].color = ToColor;
				}
			}
			if (_colorSprites != null)
			{
				for (int j = 0; j < _colorSprites.Length; j++)
				{
					_colorSprites[j].color = ToColor;
				}
			}
		}
	}

	private void Update () {
	
	}

	// 设置物体颜色
	public void SetColorMeshes(bool isSet)
	{
		// Mesh counterpart of SetColorUI: true paints each non-overlay mesh with ToColor and false
		// with FromColor. The lazy setup below matches the one in Start.
		if(ChangeColorAllTheTime) return;
		if (_colorMeshFilters == null)
		{
			_colorMeshFilters = gameObject.GetComponentsInChildren<MeshFilter>(true);
		}
		if (_originalMeshes == null)
		{
			_originalMeshes = new Mesh[_colorMeshFilters.Length];
			for (int i = 0; i < _colorMeshFilters.Length; i++)
			{
				_originalMeshes[i] = _colorMeshFilters[i].sharedMesh;
			}
		}
		if (_meshes == null)
		{
			_meshes = new Mesh[_colorMeshFilters.Length];
			for (int i = 0; i < _colorMeshFilters.Length; i++)
			{
				_meshes[i] = (Mesh)Instantiate(_originalMeshes[i]);
				_colorMeshFilters[i].sharedMesh = _meshes[i];
			}
		}	
		if(isSet){
			for (int meshFilterIndex = 0; meshFilterIndex < _colorMeshFilters.Length; meshFilterIndex++)
			{
				if (_colorMeshFilters[meshFilterIndex].GetComponent<MROverlayScale>() == null)
				{
					Color[] colors = new Color[_colorMeshFilters[meshFilterIndex].sharedMesh.vertices.Length];
					for (int i = 0; i < _colorMeshFilters[meshFilterIndex].sharedMesh.vertices.Length; i++)
					{
						colors[i] = ToColor;
					}
					_colorMeshFilters[meshFilterIndex].sharedMesh.colors = colors;
				}
			}
		}else{
			for (int meshFilterIndex = 0; meshFilterIndex < _colorMeshFilters.Length; meshFilterIndex++)
			{
				if (_colorMeshFilters[meshFilterIndex].GetComponent<MROverlayScale>() == null)
				{
					Color[] colors = new Color[_colorMeshFilters[meshFilterIndex].sharedMesh.vertices.Length];
					for (int i = 0; i < _colorMeshFilters[meshFilterIndex].sharedMesh.vertices.Length; i++)
					{
						colors[i] = FromColor;
					}
					_colorMeshFilters[meshFilterIndex].sharedMesh.colors = colors;
				}
			}
		}
	}

	// 设置icon颜色
	public void SetColorUI(bool isSet)
	{
		// Same switch as SetColorMeshes but for labels and sprites: true gives ToColor and false
		// gives FromColor. Widgets found on the first call stay cached.
		if(ChangeColorAllTheTime) return;
		if (_colorLabels == null)
		{
			_colorLabels = gameObject.GetComponentsInChildren<UILabel>();
		}
		if (_colorSprites == null)
		{
			_colorSprites = gameObject.GetComponentsInChildren<UISprite>();
		}
		if(isSet){
			if (_colorLabels != null)
			{
				for (int i = 0; i < _colorLabels.Length; i++)
				{
					_colorLabels[i].color = ToColor;
				}
			}
			if (_colorSprites != null)
			{
				for (int i = 0; i < _colorSprites.Length; i++)
				{
					_colorSprites[i].color = ToColor;
				}
			}
		}else{
			if (_colorLabels != null)
			{
				for (int i = 0; i < _colorLabels.Length; i++)
				{
					_colorLabels[i].color = FromColor;
				}
			}
			if (_colorSprites != null)
			{
				for (int i = 0; i < _colorSprites.Length; i++)
				{
					_colorSprites[i].color = FromColor;
				}
			}
		}

	}

	// 改变颜色
	public void SelectColorMeshes(bool isSelect)
	{
		// Unlike SetColorMeshes, true gives FromColor and false gives OtherColor. With the
		// defaults, an unselected mesh gets (0.5, 0.5, 0.5, 1), which is half brightness at full
		// opacity. UI widgets are not touched here.
		if(ChangeColorAllTheTime) return;
		if (_colorMeshFilters == null)
		{
			_colorMeshFilters = gameObject.GetComponentsInChildren<MeshFilter>(true);
		}
		if (_originalMeshes == null)
		{
			_originalMeshes = new Mesh[_colorMeshFilters.Length];
			for (int i = 0; i < _colorMeshFilters.Length; i++)
			{
				_originalMeshes[i] = _colorMeshFilters[i].sharedMesh;
			}
		}
		if (_meshes == null)
		{
			_meshes = new Mesh[_colorMeshFilters.Length];
			for (int i = 0; i < _colorMeshFilters.Length; i++)
			{
				_meshes[i] = (Mesh)Instantiate(_originalMeshes[i]);
				_colorMeshFilters[i].sharedMesh = _meshes[i];
			}
		}	
		if(isSelect){
			for (int meshFilterIndex = 0; meshFilterIndex < _colorMeshFilters.Length; meshFilterIndex++)
			{
				if (_colorMeshFilters[meshFilterIndex].GetComponent<MROverlayScale>() == null)
				{
					Color[] colors = new Color[_colorMeshFilters[meshFilterIndex].sharedMesh.vertices.Length];
					for (int i = 0; i < _colorMeshFilters[meshFilterIndex].sharedMesh.vertices.Length; i++)
					{
						colors[i] = FromColor;
					}
					_colorMeshFilters[meshFilterIndex].sharedMesh.colors = colors;
				}
			}
		}else{
			for (int meshFilterIndex = 0; meshFilterIndex < _colorMeshFilters.Length; meshFilterIndex++)
			{
				if (_colorMeshFilters[meshFilterIndex].GetComponent<MROverlayScale>() == null)
				{
					Color[] colors = new Color[_colorMeshFilters[meshFilterIndex].sharedMesh.vertices.Length];
					for (int i = 0; i < _colorMeshFilters[meshFilterIndex].sharedMesh.vertices.Length; i++)
					{
						colors[i] = OtherColor;
					}
					_colorMeshFilters[meshFilterIndex].sharedMesh.colors = colors;
				}
			}
		}
	}
}
