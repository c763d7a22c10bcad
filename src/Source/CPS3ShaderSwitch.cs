/*
 * On the PS3 platform, switches material shaders to PS3-specific variants; on every other platform
 * each public method returns at once. The variant of a shader is found by its name with "PS3 - "
 * prepended. One object, every GameObject with a renderer, or all NGUI labels and sprites can be
 * processed, and each path funnels into SwitchShader.
 */
using UnityEngine;

public static class CPS3ShaderSwitch
{
	//--------------------------------------------------------------------------
	// Public methods
	
	public static void SwitchRendererShader( GameObject go )
	{
		if ( Application.platform != RuntimePlatform.PS3 )
		{
			return;
		}

		if ( go == null )
		{
			return;
		}

		Renderer r = go.renderer;
		if ( r )
		{
			Material m = r.material;
			if ( m )
			{
				SwitchShader( m, go );
			}
		}
	}

	public static void SwitchRendererShaders()
	{
		if ( Application.platform != RuntimePlatform.PS3 )
		{
			return;
		}

		if ( RenderSettings.skybox != null )
		{
			// The skybox is handled separately and is set by name instead of through the prefix
			// rule; Shader.Find returns null if that shader cannot be found.
			RenderSettings.skybox.shader = Shader.Find( "RenderFX/Skybox" );
		}

		// FindObjectsOfTypeAll also returns inactive objects and loaded assets, so objects outside
		// the active scene hierarchy are processed too.
		GameObject[] goList = Resources.FindObjectsOfTypeAll( typeof( GameObject ) ) as GameObject[];
		foreach ( GameObject go in goList )
		{
			Renderer r = go.renderer;
			if ( r )
			{
				Material m = r.material;
				if ( m )
				{
					SwitchShader( m, go );
				}
			}
		}
	}

	// NGUI renderer components switching
	public static void SwitchNGUIShaders()
	{
		if ( Application.platform != RuntimePlatform.PS3 )
		{
			return;
		}

		UILabel[] labels = Resources.FindObjectsOfTypeAll( typeof(UILabel) ) as UILabel[];
		foreach ( UILabel label in labels )
		{
			// This is an equality test and not a flag test, so components whose hideFlags combine
			// these with other flags are not skipped.
			if ( label.hideFlags == HideFlags.NotEditable || label.hideFlags == HideFlags.HideAndDontSave )
			{
				continue;
			}
			Material m = label.material;
			if ( m )
			{
				SwitchShader( m, label.gameObject );
			}
		}

		UISprite[] sprites = Resources.FindObjectsOfTypeAll( typeof(UISprite) ) as UISprite[];
		foreach ( UISprite sprite in sprites )
		{
			if ( sprite.hideFlags == HideFlags.NotEditable || sprite.hideFlags == HideFlags.HideAndDontSave )
			{
				continue;
			}
			Material m = sprite.material;
			if ( m )
			{
				SwitchShader( m, sprite.gameObject );
			}
		}
	}

	//--------------------------------------------------------------------------
	// Private methods

	private static void SwitchShader( Material m, GameObject go )
	{
		string shaderName = m.shader.name;
		// Skipping names that already contain "PS3" makes repeated calls harmless; otherwise "PS3
		// - Diffuse" would be looked up as "PS3 - PS3 - Diffuse".
		if ( shaderName.Contains( "PS3" ) )
		{
			return;
		}
		string shaderNamePS3 = "PS3 - " + shaderName;

		Shader shader = Shader.Find( shaderNamePS3 );
		// When no variant such as "PS3 - Diffuse" exists for "Diffuse", the material keeps its
		// current shader.
		if ( shader == null )
		{
			return;
		}
		m.shader = shader;
	}
}
