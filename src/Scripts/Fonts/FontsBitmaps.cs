/*
 * Draws text from a Unity Font's glyph atlas with immediate-mode GUI calls, one textured quad per
 * character, with every glyph metric divided by a scale factor. TexturedGUITextArea breaks text
 * into words and packs them greedily into lines, measuring each candidate line with
 * TexturedGUILabelSize. It passes each line to TexturedGUILabelBackground, which can fill a solid
 * background, then aligns the line and draws its glyphs. Color.yellow acts as a sentinel meaning
 * "no background".
 */
using UnityEngine;
using System;

public class FontsBitmaps
{
	public const float DEFAULT_SCALE = 1.5f;
	
	public const int ALIGN_MIDDLE = 0;
	public const int ALIGN_LEFT = 1;
	public const int ALIGN_RIGHT = 2;
	
	
	/// <summary>
	/// Returns the total height used: per line, the tallest glyph plus 2, truncated to int.
	/// Example: with width 100, if "a " measures 40, "a b " 80 and "a b c " 120, the first line is
	/// "a b " and "c" starts the next line.
	/// </summary>
	public static int TexturedGUITextArea(Rect r1, string s, Font f, float scale, int align, Color _color)
	{
		string[] words = s.Split(' ');
		
		int acumUp = 0;
		int index = 0;
		do
		{
			string auxString = string.Empty;
			float lineWidth = 0f;
			do
			{
				if (index < words.Length)
				{
					 // The trailing space is included in the measurement, so it counts toward the
					 // width.
					 lineWidth = FontsBitmaps.TexturedGUILabelSize(auxString + words[index] + " ", f, scale);
		
					 // The first word of a line is always accepted, even when it alone overflows,
					 // so every pass of the outer loop makes progress.
					 if (lineWidth < r1.width || auxString.Length == 0)
					 {
						auxString = auxString + words[index] + " ";
						index ++;
					 }
				}
			}while((lineWidth < r1.width) && (index < words.Length));
		
			// Each line is drawn acumUp pixels lower, with the rect's height left unchanged.
			Vector2 v2 = FontsBitmaps.TexturedGUILabelBackground(new Rect(r1.x, r1.y + acumUp, r1.width, r1.height), auxString, f, scale, align, _color);
			acumUp += (int)(v2.y + 2f);
		}while(index < words.Length);
		
		return acumUp;
	}
	
	public static Vector2 TexturedGUILabel(Rect r1, string s, Font f, float scale, int align = ALIGN_MIDDLE)
	{
		return FontsBitmaps.TexturedGUILabelBackground(r1, s, f, scale, align, Color.yellow);
	}
	
	/// <summary>
	/// Returns x as the summed advance width and y as the tallest drawn glyph height. Without an
	/// atlas texture only the background is drawn, and the result is (0,0).
	/// </summary>
	public static Vector2 TexturedGUILabelBackground(Rect r1, string s, Font f, float scale, int align, Color _color)
	{
		Vector2 v = new Vector2();
		
		// A temporary 1x1 texture is filled with the colour, stretched over the rect, and then
		// destroyed.
		if (_color != Color.yellow)
		{
			Texture2D tBackground = new Texture2D(1,1);
			tBackground.SetPixel(0, 0, _color);
			tBackground.Apply();
			GUI.DrawTexture(r1, tBackground);
			UnityEngine.Object.Destroy(tBackground);
		}
		
		if(f.material.mainTexture)
		{
			float totalWidth = FontsBitmaps.TexturedGUILabelSize(s, f, scale);
			
			switch(align)
			{
				case FontsBitmaps.ALIGN_MIDDLE:
					// Example: width 200 and text width 80 shift the start right by 60.
					r1.x = r1.x + (r1.width - totalWidth) / 2f;
					break;
				case FontsBitmaps.ALIGN_LEFT:
					r1.x = r1.x;
					break;
				case FontsBitmaps.ALIGN_RIGHT:
					r1.x = r1.x + r1.width - totalWidth;
					break;
			}
			
			float x = 0f;
			float y = 0f;
			
			for(int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				CharacterInfo cInfo = new CharacterInfo();
				
				if(f.GetCharacterInfo(c, out cInfo))
				{
					// Character code 32 (space) only advances the pen; no quad is drawn for it.
					if (cInfo.index == 32)
					{
						x += cInfo.vert.width/scale;
						// The two additions sum to cInfo.width/scale, the same advance
						// TexturedGUILabelSize uses, so alignment and drawing agree.
						x += (cInfo.width - cInfo.vert.width)/scale;
					}
					else
					{
						if (cInfo.flipped)
						{
							// Rotated glyphs are drawn under a 90° GUI matrix rotation about the
							// glyph origin, using negative sizes and reversed UVs. The saved
							// matrix is restored afterwards so that later glyphs are unrotated.
							Matrix4x4 auxMatrix = GUI.matrix;
							GUIUtility.RotateAroundPivot(90f, new Vector2(r1.x + x + cInfo.vert.x, r1.y - cInfo.vert.y));
							GUI.DrawTextureWithTexCoords( new Rect(
							r1.x + x + cInfo.vert.x,
							y + r1.y,
							- (cInfo.vert.height/scale),
							- cInfo.vert.width/scale),
							f.material.mainTexture, new Rect(
							cInfo.uv.x + cInfo.uv.width, 
							cInfo.uv.y + cInfo.uv.height, 
							- cInfo.uv.width, 
							- cInfo.uv.height));
							
							
							GUI.matrix = auxMatrix;
						}
						else
						{
							GUI.DrawTextureWithTexCoords( new Rect(
							r1.x + x + cInfo.vert.x,
							y + r1.y,
							cInfo.vert.width/scale,
							- cInfo.vert.height/scale),
							f.material.mainTexture, cInfo.uv);
						}
						
						x += cInfo.vert.width/scale;
						x += (cInfo.width - cInfo.vert.width)/scale;
						
						// Keeps the largest negated vert.height/scale as the line height.
						v.y = v.y < -cInfo.vert.height/scale ? -cInfo.vert.height/scale : v.y;
					}
				}
			}
			
			v.x = x;
		}
		
		return v;
	}
	
	/// <summary>
	/// Returns -1 for null or empty text and 0 when the font has no atlas texture. Otherwise it
	/// returns the sum of width/scale. Example: scale 1.5 and three glyphs of width 12 give 24.
	/// Characters the font lacks add nothing.
	/// </summary>
	public static float TexturedGUILabelSize(string s, Font f, float scale)
	{
		if (s == null)
			return -1f;
		if (s.Length == 0)
			return -1f;
		
		float value = 0f;
	
		if(f.material.mainTexture)
		{
			float x = 0f;
		
			for(int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				CharacterInfo cInfo = new CharacterInfo();
			
				if(f.GetCharacterInfo(c, out cInfo))
				{
					x += cInfo.vert.width/scale;
					x += (cInfo.width - cInfo.vert.width)/scale; //AÑADIR AL TOTAL LA DIFERENCIA ENTRE EL WIDTH Y EL VERT.WIDTH
				}
			}
			
			value = x;
		}
		
		return value;
	}
}
