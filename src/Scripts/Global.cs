using UnityEngine;

// Estado global de la partida y utilidades comunes (transformaciones, movimiento, geometria, GUI).
// Angulos: el Yaw de un Actor va en grados como Atan2(dz, dx): el actor avanza por (cos Yaw, sin Yaw) en x y z.
public static class Global
{
	public const int GAME_MODE_3_STRIKES = 0;
	public const int GAME_MODE_SURVIVAL = 1;
	
	public const int LEVEL_TUTORIAL = 0;
	
	// Partida
	public static int GameMode = GAME_MODE_3_STRIKES;
	public static int Level = LEVEL_TUTORIAL;
	public static int Money;
	public static int Experience;
	public static int InitMoney;
	public static int InitExperience;
	public static int Strikes;
	public static string UserID;
	public static string City = string.Empty;
	
	// Alto en pixels reservado arriba para la publicidad
	public static int AdvertisingSpace;
	
	// Musica
	public static bool Sound = true;
	
	// Estado del menu al que ir al volver a la escena de menus (-1 ninguno)
	public static int AskToGoToMenuState = -1;
	
	private static Texture2D m_texturePixel;
	
	#region TRANSFORMS
	public static void SetPosition(Transform _transform, Vector3 _position)
	{
		_transform.position = _position;
	}
	
	public static void SetScale(GameObject _object, float x, float y, float z)
	{
		_object.transform.localScale = new Vector3(x, y, z);
	}
	
	public static void RotateEuler(Transform _transform, float x, float y, float z)
	{
		_transform.eulerAngles = new Vector3(x, y, z);
	}
	
	public static void Translate(Transform _transform, Vector3 _motion)
	{
		_transform.position = _transform.position + _motion;
	}
	
	public static void LookAtTarget(Transform _transform, Vector3 _target)
	{
		_transform.LookAt(_target);
	}
	#endregion
	
	#region MOVEMENT
	public static float LogicAlineation(Actor _actor, GameObject _target, float _speed, float _speedRotation, bool _useController)
	{
		return LogicAlineation(_actor, _target.transform.position, _speed, _speedRotation, _useController);
	}
	
	// Gira el Yaw del actor hacia el objetivo (cada llamada recorre la fraccion _speedRotation del giro que falta)
	// y lo avanza _speed unidades por segundo segun su Yaw (nada con 0 o -1).
	// Devuelve el angulo que queda por girar, en grados (-180..180).
	public static float LogicAlineation(Actor _actor, Vector3 _target, float _speed, float _speedRotation, bool _useController)
	{
		Vector3 position = _actor.Character.transform.position;
		float goal = Mathf.Atan2(_target.z - position.z, _target.x - position.x) * Mathf.Rad2Deg;
		float difference = NormalizeAngle(goal - _actor.Yaw);
		
		_actor.Yaw = NormalizeAngle(_actor.Yaw + difference * _speedRotation);
		
		if(_speed != 0 && _speed != -1)
		{
			float yaw = _actor.Yaw * Mathf.Deg2Rad;
			Vector3 motion = new Vector3(Mathf.Cos(yaw), 0, Mathf.Sin(yaw)) * _speed * Time.deltaTime;
			CharacterController controller = _actor.Character.GetComponent<CharacterController>();
			if(_useController && controller != null)
			{
				controller.Move(motion);
			}
			else
			{
				Translate(_actor.Character.transform, motion);
			}
		}
		
		return NormalizeAngle(goal - _actor.Yaw);
	}
	
	// Mueve por su CharacterController: el desplazamiento mas la gravedad de este frame
	public static void MoveController(GameObject _object, Vector3 _motion, Vector3 _gravity)
	{
		CharacterController controller = _object.GetComponent<CharacterController>();
		if(controller != null)
		{
			controller.Move(_motion + _gravity * Time.deltaTime);
		}
	}
	
	public static bool IsGroundedCharacterController(GameObject _object)
	{
		CharacterController controller = _object.GetComponent<CharacterController>();
		return controller != null && controller.isGrounded;
	}
	
	private static float NormalizeAngle(float _angle)
	{
		_angle = _angle % 360.0f;
		if(_angle > 180.0f)
		{
			_angle -= 360.0f;
		}
		else if(_angle < -180.0f)
		{
			_angle += 360.0f;
		}
		return _angle;
	}
	#endregion
	
	#region GEOMETRY
	public static float DistanceXZ(Vector3 a, Vector3 b)
	{
		return Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));
	}
	
	public static float DistanceAbsoluteXZ(Vector3 a, Vector3 b)
	{
		return DistanceXZ(a, b);
	}
	
	// Normal de un angulo en radianes: (sin a, cos a)
	public static Vector2 AngleToNormal(float _angle)
	{
		return new Vector2(Mathf.Sin(_angle), Mathf.Cos(_angle));
	}
	
	// El punto esta a menos de _distance en el suelo y a menos de _angle grados del Yaw del actor
	public static bool IsInsideCone(Actor _actor, Vector3 _position, float _distance, float _angle)
	{
		Vector3 origin = _actor.Character.transform.position;
		if(DistanceXZ(origin, _position) > _distance)
		{
			return false;
		}
		float goal = Mathf.Atan2(_position.z - origin.z, _position.x - origin.x) * Mathf.Rad2Deg;
		return Mathf.Abs(NormalizeAngle(goal - _actor.Yaw)) <= _angle;
	}
	
	public static int GetIndex(string[] _list, string _value)
	{
		for(int i = 0; i < _list.Length; i++)
		{
			if(_list[i] == _value)
			{
				return i;
			}
		}
		return -1;
	}
	#endregion
	
	#region GUI
	// Dibuja la textura dentro del rect manteniendo sus proporciones, centrada; devuelve el rect usado.
	// Con ancho -1 el ancho sale del alto (y el rect empieza en x, y).
	public static Rect DrawScaled(Rect _rect, Texture2D _texture)
	{
		Rect r = _rect;
		if(_texture != null && _texture.width > 0 && _texture.height > 0)
		{
			float aspect = _texture.width / (float)_texture.height;
			if(_rect.width == -1)
			{
				r = new Rect(_rect.x, _rect.y, _rect.height * aspect, _rect.height);
			}
			else
			{
				float scale = _rect.width / _texture.width;
				if(_rect.height / _texture.height < scale)
				{
					scale = _rect.height / _texture.height;
				}
				float width = _texture.width * scale;
				float height = _texture.height * scale;
				r = new Rect(_rect.x + (_rect.width - width) / 2, _rect.y + (_rect.height - height) / 2, width, height);
			}
		}
		GUI.DrawTexture(r, _texture);
		return r;
	}
	
	// Dibuja la textura con el ancho del rect, manteniendo sus proporciones, centrada en vertical
	public static Rect DrawScaledWidth(Rect _rect, Texture2D _texture)
	{
		Rect r = _rect;
		if(_texture != null && _texture.width > 0 && _texture.height > 0)
		{
			float height = _rect.width * _texture.height / _texture.width;
			r = new Rect(_rect.x, _rect.y + (_rect.height - height) / 2, _rect.width, height);
		}
		GUI.DrawTexture(r, _texture);
		return r;
	}
	
	public static void DrawRect(Rect _rect, Color _color, float _alpha)
	{
		Color previous = GUI.color;
		GUI.color = new Color(_color.r, _color.g, _color.b, _alpha);
		GUI.DrawTexture(_rect, GetTexturePixel());
		GUI.color = previous;
	}
	
	public static void DrawLine(Vector2 _start, Vector2 _end, int _width, Color _color)
	{
		float angle = Mathf.Atan2(_end.y - _start.y, _end.x - _start.x) * Mathf.Rad2Deg;
		Matrix4x4 previousMatrix = GUI.matrix;
		Color previousColor = GUI.color;
		GUI.color = _color;
		GUIUtility.RotateAroundPivot(angle, _start);
		GUI.DrawTexture(new Rect(_start.x, _start.y - _width / 2.0f, Vector2.Distance(_start, _end), _width), GetTexturePixel());
		GUI.matrix = previousMatrix;
		GUI.color = previousColor;
	}
	
	// Dibuja la textura de tamano _size centrada en _centre, girada _angle grados
	public static void RotateTexture(float _angle, Vector2 _centre, Vector2 _size, Texture2D _texture)
	{
		Matrix4x4 previousMatrix = GUI.matrix;
		GUIUtility.RotateAroundPivot(_angle, _centre);
		GUI.DrawTexture(new Rect(_centre.x - _size.x / 2, _centre.y - _size.y / 2, _size.x, _size.y), _texture);
		GUI.matrix = previousMatrix;
	}
	
	private static Texture2D GetTexturePixel()
	{
		if(m_texturePixel == null)
		{
			m_texturePixel = new Texture2D(1, 1);
			m_texturePixel.SetPixel(0, 0, Color.white);
			m_texturePixel.Apply();
		}
		return m_texturePixel;
	}
	#endregion
}
