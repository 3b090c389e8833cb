/*
 * Plays frame animations over the images array and draws the current frame with immediate-mode
 * GUI. Each animations entry has the form "first,last,delay"; InitAnimation parses it, and
 * ChangeAnimation selects one and resets playback, the size override and flipping. RenderExtra
 * advances the frame using the inherited m_timeAcum timer and then draws it. InitAnimation must
 * run before ChangeAnimation, and ChangeAnimation before any render.
 */
using UnityEngine;
using System.Globalization;

public class FrameSprite : StateManager {
	
	public const int ALIGN_TOP_LEFT = 0;
	public const int ALIGN_CENTER = 1;
	public const int ALIGN_CENTER_BOTTOM = 2;
	
	public const int ANIMATION_DESTINATION = 0;
	public const int ANIMATION_SELECTED_IDLE = 0;
	public const int ANIMATION_SELECTED_RUN = 1;
	
	public Texture2D[] images;
	public string[] animations;
	
	/// <summary>
	/// x is the first image index, y is the last image index, and z is the seconds per frame.
	/// </summary>
	protected Vector3[] m_animations;
	
	protected int m_animation;
	protected bool m_loop;
	protected int m_firstFrame;
	protected int m_lastFrame;
	protected int m_currentFrame;
	protected int m_align;
	protected float m_delayFrame;
	
	protected float m_width;
	protected float m_height;
	
	protected bool m_flipped;
	
	public void Destroy()
	{
		UnityEngine.Object.DestroyObject(gameObject);
	}
	
	public void InitAnimation()
	{
		m_animations = new Vector3[animations.Length];
		for(int i=0;i<animations.Length;i++)
		{
			string[] s = animations[i].Split(',');
			// Example: "0,3,0.1" becomes (0,3,0.1). The invariant culture parses the decimal point
			// the same way on every locale, and malformed entries throw.
			m_animations[i] = new Vector3(int.Parse(s[0]), int.Parse(s[1]), float.Parse(s[2], CultureInfo.InvariantCulture));
		}
	}
	
	public void ChangeAnimation(int _animation, bool _loop, int _align)
	{
		m_animation = _animation;
		m_loop = _loop;
		m_align = _align;
		
		m_firstFrame = (int)m_animations[m_animation].x;
		m_lastFrame = (int)m_animations[m_animation].y;
		m_delayFrame = m_animations[m_animation].z;
		m_currentFrame = m_firstFrame;
	
		// -1 means "use the texture's own size"; the override applies only when both values are
		// set.
		m_width = -1;
		m_height = -1;
		
		// The base overload clears flipping, so the other overloads set their values after calling
		// it.
		m_flipped = false;
	}
	
	public void ChangeAnimation(int _animation, bool _loop, int _align, bool _flipped)
	{
		ChangeAnimation(_animation, _loop, _align);
			
		m_flipped = _flipped;
	}
	
	public void ChangeAnimation(int _animation, bool _loop, int _align, float _width, float _height)
	{
		ChangeAnimation(_animation, _loop, _align);
		
		m_width = _width;
		m_height = _height;
	}
	
	public void ChangeAnimation(int _animation, bool _loop, int _align, bool _flipped, float _width, float _height)
	{
		ChangeAnimation(_animation, _loop, _align);
		
		m_flipped = _flipped;
		
		m_width = _width;
		m_height = _height;
	}
	
	public void Render(float _x, float _y)
	{
		RenderExtra(_x, _y, 0, 0);
	}
	
	public void RenderExtra(float _x, float _y, float _shiftX, float _shiftY)
	{
		// The timer resets to 0 instead of subtracting the delay, so each call advances at most
		// one frame. A non-looping animation stays on its last frame.
		m_timeAcum += Time.deltaTime;
		
		if (m_timeAcum > m_delayFrame)
		{
			m_timeAcum = 0f;
			
			m_currentFrame++;
			if (m_currentFrame > m_lastFrame)
			{
				m_currentFrame = m_loop ? m_firstFrame : m_lastFrame;
			}
		}
		
		// Frame numbers index directly into images.
		Texture2D image = this.images[m_currentFrame];
		
		float width = image.width;
		float height = image.height;
		if ((m_width != -1) && (m_height != -1))
		{
			width = m_width;
			height = m_height;
		}
		
		// When flipped, the rect starts one width to the right and has a negative width, which
		// mirrors the image over the same area. Example: x 10 and width 32 give a start of 42 and
		// a width of -32, covering 10 to 42. An unknown alignment draws nothing.
		switch(m_align)
		{
			
		case ALIGN_TOP_LEFT:
			GUI.DrawTexture(
			new Rect(
				_x + (m_flipped ? width : 0) + _shiftX,
				_y + _shiftY, 
				m_flipped ? -width : width,
				height
			), 
			image);
		break;
				
		case ALIGN_CENTER:
			GUI.DrawTexture(
			new Rect(
				_x - width/2 + (m_flipped ? width : 0) + _shiftX,
				_y - height/2 + _shiftY, 
				m_flipped ? -width : width,
				height
			), 
			image);
		break;
		
		case ALIGN_CENTER_BOTTOM:
			GUI.DrawTexture(
			new Rect(
				_x - width/2 + (m_flipped ? width : 0) + _shiftX,
				_y - height + _shiftY, 
				m_flipped ? -width : width,
				height
			), 
			image);
		break;		
		
		}
	}
}
