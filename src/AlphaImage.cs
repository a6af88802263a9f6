/*
 * A Graphic that never draws anything: OnPopulateMesh leaves an empty mesh, and the overrides that
 * would mark material or vertices dirty are empty, so calling them requests no rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AlphaImage : Graphic
{
    protected AlphaImage()
    {
        useLegacyMeshGeneration = false;
    }

    public override void SetMaterialDirty()
    {
        ///禁止类成员函数SetMaterialDirty;
    }

    public override void SetVerticesDirty()
    {
        // 禁止类成员函数SetVerticesDirty;
    }

    [System.Obsolete("Use OnPopulateMesh instead.", true)]
    protected override void OnFillVBO(List<UIVertex> vbo)
    {
        vbo.Clear();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
