/*
 * Holds a mesh effect's object, skinned renderer, duration and particle systems;
 * SetMeshRenderValue copies all four fields, sharing rather than cloning the particle array.
 */
using UnityEngine;using System.Collections.Generic;using System.Runtime.CompilerServices;

public class MRMeshRenderEffect
{
    public GameObject RenderObj;
    public SkinnedMeshRenderer MeshRender;
    public float RenderTime;
    public ParticleSystem[] Particles;

    public void SetMeshRenderValue(MRMeshRenderEffect target)
    {
        RenderObj = target.RenderObj;
        MeshRender = target.MeshRender;
        RenderTime = target.RenderTime;
        Particles = target.Particles;
    }
}
