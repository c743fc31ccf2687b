// Stands in for Unity's engine: the player loop that the host drives, one frame a call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Player
	{
		public static List<GameObject> objects = new List<GameObject>();
		public static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		public static int loadedScene = -1;
		public static double time;
		public static float fixedStep = 0.02f;

		static int pendingScene = -1;
		static List<Routine> routines = new List<Routine>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static GameObject pressed;
		static bool dragging;
		static Vector3 pressPosition;
		static Vector3 lastPointer;

		class Routine
		{
			public IEnumerator body;
			public double resumeAt;
		}

		public static void LoadScene(int index)
		{
			pendingScene = index;
		}

		// Replaces everything with the scene that the host registered under this index.
		public static void LoadNow(int index)
		{
			objects.Clear();
			routines.Clear();
			pressed = null;
			loadedScene = index;
			pendingScene = -1;
			scenes[index]();
		}

		public static void Frame(float dt)
		{
			time += dt;
			Time.deltaTime = dt;
			DispatchPointerEvents();
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.components.ToArray())
					{
						if (c is MonoBehaviour)
						{
							behaviours.Add((MonoBehaviour)c);
						}
					}
				}
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (!b.started)
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			Time.deltaTime = fixedStep;
			// Unlike Unity, which runs FixedUpdate as many times as the elapsed fixed steps need
			// (zero, one or several per frame), this loop calls it exactly once per Frame whatever
			// dt is, with deltaTime set to fixedStep meanwhile.
			Call(behaviours, "FixedUpdate");
			Time.deltaTime = dt;
			Call(behaviours, "Update");
			foreach (Routine r in routines.ToArray())
			{
				if (r.resumeAt <= time + 1e-6)
				{
					Step(r);
				}
			}
			GUI.BeginFrame();
			// Unity calls OnGUI several times per frame, once per GUI event such as layout and
			// repaint; here it runs once per Frame.
			Call(behaviours, "OnGUI");
			Input.EndFrame();
			if (pendingScene >= 0 && !Application.quitRequested)
			{
				LoadNow(pendingScene);
			}
		}

		static void Call(List<MonoBehaviour> behaviours, string method)
		{
			foreach (MonoBehaviour b in behaviours)
			{
				Call(b, method);
			}
		}

		static void Call(MonoBehaviour b, string method)
		{
			Type type = b.GetType();
			string key = type.FullName + "." + method;
			MethodInfo info;
			if (!methods.TryGetValue(key, out info))
			{
				info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				methods[key] = info;
			}
			if (info != null && b.gameObject.activeInHierarchy && b.gameObject.components.Contains(b))
			{
				try
				{
					info.Invoke(b, null);
				}
				catch (TargetInvocationException e)
				{
					// Unity logs a script's exception and goes on with the frame.
					Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + type.Name + "." + method + ")");
				}
			}
		}

		public static void StartCoroutine(IEnumerator body)
		{
			Routine r = new Routine();
			r.body = body;
			routines.Add(r);
			Step(r);
		}

		static void Step(Routine r)
		{
			if (!r.body.MoveNext())
			{
				routines.Remove(r);
				return;
			}
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.resumeAt = time + (wait == null ? 1e-5 : wait.seconds);
		}

		// The event system: a press on a collider's object, a click where it is released without a
		// drag, and a drag once the pointer has moved more than ten pixels.
		static void DispatchPointerEvents()
		{
			Vector3 pointer = Input.mousePosition;
			if (Input.mouseButton && !Input.mouseButtonBefore)
			{
				RaycastHit hit;
				pressed = Physics.Raycast(new Ray(pointer, new Vector3(0f, 0f, 1f)), out hit) ? hit.collider.gameObject : null;
				dragging = false;
				pressPosition = pointer;
				lastPointer = pointer;
			}
			else if (Input.mouseButton && pressed != null)
			{
				PointerEventData data = new PointerEventData();
				data.position = new Vector2(pointer.x, pointer.y);
				data.delta = new Vector2(pointer.x - lastPointer.x, pointer.y - lastPointer.y);
				if (!dragging && (pointer - pressPosition).sqrMagnitude > 100f)
				{
					dragging = true;
					IBeginDragHandler begin = pressed.GetComponent<IBeginDragHandler>();
					if (begin != null)
					{
						begin.OnBeginDrag(data);
					}
				}
				IDragHandler drag = pressed.GetComponent<IDragHandler>();
				if (dragging && drag != null && data.delta.magnitude > 0f)
				{
					drag.OnDrag(data);
				}
				lastPointer = pointer;
			}
			else if (!Input.mouseButton && Input.mouseButtonBefore && pressed != null)
			{
				IPointerClickHandler click = pressed.GetComponent<IPointerClickHandler>();
				if (!dragging && click != null)
				{
					PointerEventData data = new PointerEventData();
					data.position = new Vector2(pointer.x, pointer.y);
					click.OnPointerClick(data);
				}
				pressed = null;
			}
		}
	}
}
