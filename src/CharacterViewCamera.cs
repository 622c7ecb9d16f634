/*
 * Outputs the source RenderTexture in place of whatever the camera rendered.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Game.Component;

public class CharacterViewCamera : MonoBehaviour 
{
	public RenderTexture source;

	void OnRenderImage (RenderTexture src,RenderTexture dest) 
	{
		Graphics.Blit(source,dest);
	}
}
