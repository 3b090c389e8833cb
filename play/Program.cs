// The start of the game: stands in for the Unity player (the host): a 480 x 800 screen, the Menus scene first,
// frames of 1/30 s, the player's input read from standard input one command a line, the screens printed on demand.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// Drives the game from text commands (used by Main and by the tests)
public class Host
{
	public const int WIDTH = 480;
	public const int HEIGHT = 800;
	public const float FRAMES_PER_SECOND = 30;
	public const int FRAMES_AFTER_INPUT = 10;
	public const int FRAMES_DRAG = 10;

	public const string HELP = "commands: click X Y | drag X1 Y1 X2 Y2 [X3 Y3 ...] | key escape | type TEXT | wait SECONDS | screen | quit";

	// Builds the scenes and opens the first one
	public Host()
	{
		Engine.Reset();
		Screen.width = WIDTH;
		Screen.height = HEIGHT;
		Scenes.Register();
		Engine.LoadScene("Menus");
	}

	public bool Finished
	{
		get { return Engine.QuitRequested; }
	}

	// Runs one command line; returns false for an unknown command
	public bool Run(string _line)
	{
		string[] words = _line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0 || words[0].StartsWith("#"))
		{
			return true;
		}
		try
		{
			switch(words[0].ToLowerInvariant())
			{
			case "click":
				Click(Number(words, 1), Number(words, 2));
				return true;
			case "drag":
				float[] points = new float[Math.Max(4, (words.Length - 1) / 2 * 2)];
				for(int i = 0; i < points.Length; i++)
				{
					points[i] = Number(words, i + 1);
				}
				Drag(points);
				return true;
			case "key":
				if(words.Length > 1 && words[1].ToLowerInvariant() == "escape")
				{
					Engine.Key(KeyCode.Escape);
					Frames(FRAMES_AFTER_INPUT);
					return true;
				}
				break;
			case "type":
				Engine.Type(_line.Trim().Substring(4).Trim());
				Frames(FRAMES_AFTER_INPUT);
				return true;
			case "wait":
				Frames((int)Math.Round(Number(words, 1) * FRAMES_PER_SECOND));
				return true;
			case "screen":
				PrintScreen();
				return true;
			case "quit":
				Engine.QuitRequested = true;
				return true;
			}
		}
		catch(FormatException)
		{
		}
		catch(IndexOutOfRangeException)
		{
		}
		Engine.Output("? " + _line.Trim() + "  (" + HELP + ")");
		return false;
	}

	// Runs frames until the count is done or the game quits
	public void Frames(int _count)
	{
		for(int i = 0; i < _count && !Engine.QuitRequested; i++)
		{
			Engine.Frame();
		}
	}

	// A tap: reaches the GUI (pointer and button) and FingerGestures
	public void Click(float _x, float _y)
	{
		Engine.Tap(_x, _y);
		FingerGestures fingers = Fingers();
		if(fingers != null)
		{
			fingers.FingerDown(Bottom(_x, _y));
		}
		Frames(1);
		if(fingers != null && fingers == Fingers())
		{
			fingers.FingerUp(Bottom(_x, _y));
		}
		Frames(FRAMES_AFTER_INPUT);
	}

	// Press at the first point (x, y pairs), move through the next ones over some frames each, release at the last
	public void Drag(params float[] _points)
	{
		Engine.PointerMove(_points[0], _points[1]);
		FingerGestures fingers = Fingers();
		if(fingers != null)
		{
			fingers.FingerDown(Bottom(_points[0], _points[1]));
		}
		Frames(1);
		for(int p = 2; p + 1 < _points.Length; p += 2)
		{
			float x1 = _points[p - 2], y1 = _points[p - 1], x2 = _points[p], y2 = _points[p + 1];
			for(int i = 1; i <= FRAMES_DRAG; i++)
			{
				float x = x1 + (x2 - x1) * i / FRAMES_DRAG;
				float y = y1 + (y2 - y1) * i / FRAMES_DRAG;
				Engine.PointerMove(x, y);
				if(fingers != null && fingers == Fingers())
				{
					fingers.FingerMove(Bottom(x, y));
				}
				Frames(1);
			}
		}
		float xUp = _points[_points.Length - 2], yUp = _points[_points.Length - 1];
		if(fingers != null && fingers == Fingers())
		{
			fingers.FingerUp(Bottom(xUp, yUp));
		}
		Frames(FRAMES_AFTER_INPUT);
	}

	// What the last frame drew, one line each; a button shows the texts drawn inside it
	public List<string> ScreenLines()
	{
		List<string> lines = new List<string>();
		List<Drawn> drawn = Engine.Drawn ?? new List<Drawn>();
		for(int i = 0; i < drawn.Count; i++)
		{
			Drawn d = drawn[i];
			string rect = Show(d.Rect);
			switch(d.Kind)
			{
			case "button":
				string label = string.IsNullOrEmpty(d.Text) ? Inside(drawn, i) : d.Text;
				lines.Add("button \"" + label + "\" click " + (int)d.Rect.center.x + " " + (int)d.Rect.center.y + "  " + rect);
				break;
			case "text":
				lines.Add("text \"" + d.Text + "\"  " + rect);
				break;
			case "field":
				lines.Add("field \"" + d.Text + "\"  " + rect);
				break;
			default:
				lines.Add(d.Kind + " " + (string.IsNullOrEmpty(d.Text) ? "(unnamed)" : d.Text) + "  " + rect);
				break;
			}
		}
		return lines;
	}

	public void PrintScreen()
	{
		Engine.Output("--- screen (" + Engine.CurrentScene + ") ---");
		foreach(string line in ScreenLines())
		{
			Engine.Output(line);
		}
		Engine.Output("---");
	}

	// A button's label: the texts drawn inside it after it (before the next button), else the pictures drawn over it
	private static string Inside(List<Drawn> _drawn, int _index)
	{
		Rect rect = _drawn[_index].Rect;
		List<string> texts = new List<string>();
		for(int i = _index + 1; i < _drawn.Count && _drawn[i].Kind != "button"; i++)
		{
			if(_drawn[i].Kind == "text" && rect.Contains(_drawn[i].Rect.center))
			{
				texts.Add(_drawn[i].Text);
			}
		}
		if(texts.Count == 0)
		{
			foreach(Drawn d in _drawn)
			{
				if(d.Kind == "picture" && d.Rect == rect)
				{
					texts.Add("[" + d.Text + "]");
				}
			}
		}
		return string.Join(" ", texts);
	}

	private static string Show(Rect _r)
	{
		return "(" + (int)_r.x + "," + (int)_r.y + " " + (int)_r.width + "x" + (int)_r.height + ")";
	}

	private static float Number(string[] _words, int _index)
	{
		return float.Parse(_words[_index], CultureInfo.InvariantCulture);
	}

	// FingerGestures counts from the bottom-left corner
	private static Vector2 Bottom(float _x, float _y)
	{
		return new Vector2(_x, Screen.height - _y);
	}

	private static FingerGestures Fingers()
	{
		GameObject go = GameObject.FindGameObjectWithTag("FingerGesturesTag");
		return go != null ? go.GetComponent<FingerGestures>() : null;
	}
}

public static class Program
{
	public static void Main()
	{
		Host host = new Host();
		string line;
		while(!host.Finished && (line = Console.ReadLine()) != null)
		{
			host.Run(line);
		}
	}
}
