/*
 * Image effect that blits each rendered frame through a material built from curShader, with the
 * mask and normal textures bound as _MaskMap and _NormalMap; without a shader, the frame is copied
 * unchanged. It disables itself when image effects or the shader are unsupported, and destroys its
 * material on disable.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HotWave : MonoBehaviour {
	public Shader curShader; // 置顶着色器
	private Material curMaterial; // 当前材质



	public Texture2D maskMap; // 遮罩贴图
	public Texture2D normalMap; // 法线贴图



	public Material material {
		get {
			if(curMaterial == null) {
				curMaterial = new Material(curShader) {
						hideFlags = HideFlags.HideAndDontSave  // 隐藏在Hierarchy 面板上不显示
				};
			}
			return curMaterial; // 返回所使用的材质
		}
	}

	private void Start() {
		if(!SystemInfo.supportsImageEffects) {
			enabled = false; // 禁用当前代码
			return;
		}

		if(curShader != null && !curShader.isSupported) {
			enabled = false; // 禁用当前代码
		}
	}

	private void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture) {
		if(curShader != null) {
			material.SetTexture("_MaskMap", maskMap);
			material.SetTexture("_NormalMap", normalMap);
			Graphics.Blit(sourceTexture, destTexture, material);
		} else {
			Graphics.Blit(sourceTexture, destTexture);
		}
	}

	private void OnDisable() {
		if(curMaterial != null) {
			DestroyImmediate(curMaterial);
		}
	}

}
