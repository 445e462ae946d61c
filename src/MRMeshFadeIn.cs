/*
 * Drives two vertex-colour fades each frame. The first lerps each SkinnedMeshRenderer mesh under
 * fadeObject from fromColor to toColor as _scalar rises from 0 to 1. While that fade runs,
 * fadeObject stays shown and finishedObject hidden; the two are swapped once it ends. Play
 * restarts this fade and Finish jumps to its end. The second fade runs while isTutorial is set: it
 * makes this object's own mesh pulse through animationCureve and switches its material to a
 * transparent shader until Reset restores both.
 */
using UnityEngine;

/// <summary>
/// 用于模型材质渐变
/// </summary>
public class MRMeshFadeIn : MonoBehaviour {
    public Color fromColor = new Color(1, 1, 1, 0);
    public Color toColor = new Color(1, 1, 1, 1);
    public float duration = 1.0f;
    /// <summary>
    /// Cleared by Update once _scalar reaches 1; Update then swaps fadeObject out for
    /// finishedObject.
    /// </summary>
    private bool _animating = true;

    // Optional animation curve.
    public AnimationCurve animationCureve = AnimationCurve.Linear(0, 0, 1, 1);

    [HideInInspector]
    public GameObject fadeObject;
    [HideInInspector]
    public GameObject finishedObject;

    private SkinnedMeshRenderer[] _meshes;
    private float _scalar = 0;

    [HideInInspector]
    public bool isTutorial = false;
    private Mesh buttonMesh;
    private Material buttonMaterial;
    private float fadeTime;
    private bool fadein;   //教材中渐变
    private Color[] oldColor;
    private Shader oldShader;
    void Start()
    {
        if (fadeObject && finishedObject)
        {
            _meshes = fadeObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            fadeObject.SetActive(true);
            finishedObject.SetActive(false);
        }

        // Reading .mesh and .material gives this object its own instances. The original colours
        // and shader are stored so Reset can put them back. A MeshFilter and a MeshRenderer must
        // exist somewhere under this object.
        buttonMesh = gameObject.GetComponentInChildren<MeshFilter>().mesh;
        oldColor = buttonMesh.colors;
        buttonMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
        oldShader = buttonMaterial.shader;
    }

    void Update()
    {
        if (fadeObject && finishedObject)
        {
            if (_animating)
            {
                if (!fadeObject.activeInHierarchy || finishedObject.activeInHierarchy)
                {
                    fadeObject.SetActive(true);
                    finishedObject.SetActive(false);
                }
            }
            else
            {
                if (fadeObject.activeInHierarchy || !finishedObject.activeInHierarchy)
                {
                    fadeObject.SetActive(false);
                    finishedObject.SetActive(true);
                }
            }
        }

        if (_scalar < 1)
        {
            _animating = true;
            // Steps are sized from the frame time so the fade lasts about duration seconds. With
            // duration 1 and a 0.02 s frame, numberoffsteps is 50 and _scalar grows by 0.02 per
            // frame.
            var numberoffsteps = duration / Time.deltaTime;
            var stepsize = 1.0f / numberoffsteps;

            _scalar += stepsize;
            if (_scalar >= 1)
            {
                _scalar = 1;
            }

            UpdateVertices();
        }
        else
        {
            _animating = false;
        }

        if (isTutorial)
        {
            var numberoffsteps = duration / Time.deltaTime;
            var stepsize = 1.0f / numberoffsteps;

            // fadeTime bounces between 0 and 1 and reverses each time it passes a bound, so the
            // tutorial mesh pulses continuously.
            if (fadein)
            {
                fadeTime += stepsize;
                if (fadeTime >= 1.0f)
                    fadein = false;
            }
            else
            {
                fadeTime -= stepsize;
                if (fadeTime <= 0f)
                    fadein = true;
            }
            UpdateVertices(buttonMesh);
            // The shader is reassigned every frame while the tutorial pulse runs.
            ChangeShader();
        }
    }

    private void ChangeShader()
    {
        buttonMaterial.shader = Shader.Find("Unlit/Transparent Colored");
    }

    private Mesh UpdateVertices(Mesh mesh)
    {
        if (mesh != null)
        {
            Color[] colors = new Color[mesh.vertices.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                // animationCureve maps fadeTime to the lerp factor; the default linear curve
                // passes it through unchanged.
                colors[i] = Color.Lerp(fromColor, toColor, animationCureve.Evaluate(fadeTime));
            }
            mesh.colors = colors;
        }
        return mesh;
    }

    public void Reset()
    {
        if (buttonMesh != null)
        {
            // The body clears isTutorial, so it runs at most once. Nothing changes if the tutorial
            // pulse was never on.
            while (isTutorial)
            {
                isTutorial = false;
                buttonMaterial.shader = this.oldShader;
                buttonMesh.colors = oldColor;
            }
        }
    }

    private void UpdateVertices()
    {
        if (_meshes != null)
        {
            for (int index = 0; index < _meshes.Length; index++)
            {
                // sharedMesh is written directly, so the colours show on every renderer that uses
                // the same mesh.
                Mesh mesh = _meshes[index].sharedMesh;
                Color[] colors = new Color[mesh.vertices.Length];
                for (int i = 0; i < colors.Length; i++)
                {
                    colors[i] = Color.Lerp(fromColor, toColor, _scalar);
                }
                mesh.colors = colors;
            }
        }
    }

    public void Play()
    {
        // Colours jump to fromColor at once; Update then advances the fade on the following
        // frames.
        _scalar = 0;
        UpdateVertices();
        if (fadeObject && finishedObject)
        {
            fadeObject.SetActive(true);
            finishedObject.SetActive(false);
        }
    }

    public void Finish()
    {
        _scalar = 1;
        UpdateVertices();
        if (fadeObject && finishedObject)
        {
            fadeObject.SetActive(false);
            finishedObject.SetActive(true);
        }
    }
}
