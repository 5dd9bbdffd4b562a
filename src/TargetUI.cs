/*
 * Points the player at one world target. When the target is in front and on the canvas, a
 * world-space sprite is placed between target and player and plays a short animation; when it is
 * off the canvas or behind the camera, a canvas marker is pinned to the edge and rotated toward
 * it. The marker shrinks with camera distance and shows the player's distance. SetTargetPosition
 * stores the target and activates the object, and FixedUpdate repositions every physics step until
 * the player comes within MIN_DIST, which raises the found event and deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TargetUI : MonoBehaviour
{
	public RectTransform mainCanvas;
	public RectTransform marker;
	public RectTransform textParent;
	public Image AxeTarget;
	public Text textDist;
	public Sprite arrowSprite;
	public Sprite upDownSprite;
	public Sprite targetSprite;
	private Vector3 targetPosition;
	public Image markerIcon;
	private Camera _camera;
	public GameObject AxeTargetPrefab;
	public List<Sprite> AxeAnimationSprites;
	public List<Sprite> LeafAnimationSprites;
	public List<Sprite> SpearAnimationSprites;

	public float minSize = 25;
	public float maxSize = 50;
	public float down_scale = 1;

	private Vector3 newPos;
	private float upDown;
	private float textParentAngle;
	private float width;
	private float height;
	/// <summary>
	/// Canvas scale, width and height are read once in Start; screen points are divided by the
	/// scale to get canvas units.
	/// </summary>
	private float canvasScale;
	private GameObject _axeTarget;
	private SpriteRenderer _axeSpriteRenderer;
	private Rect rect;
	/// <summary>
	/// RectTransform of this object; it hides the inherited transform property, so every transform
	/// use in this class goes through this field.
	/// </summary>
	private RectTransform transform;
	private TargetAnimationType _animationType;
	/// <summary>
	/// Running animation coroutine; it is not cleared when the animation ends, so the animation
	/// plays once each time the target enters view.
	/// </summary>
	private Coroutine _lastRoutine;

	void Start()
    {
        canvasScale = this.mainCanvas.transform.localScale.x;
		width = mainCanvas.sizeDelta.x;
		height = mainCanvas.sizeDelta.y;
		transform = GetComponent<RectTransform>();
		rect = new Rect(0, 0, width, height);
		AxeTarget.gameObject.SetActive(false);

		_camera = Camera.main;
		Disable();
	}

	public void SetTargetPosition(Vector3 position, TargetAnimationType animationType)
	{
		if (_axeTarget == null)
		{
			// The world-space sprite is created on first use and reused for later targets.
			_axeTarget = Instantiate(AxeTargetPrefab);
			_axeSpriteRenderer = _axeTarget.GetComponent<SpriteRenderer>();
		}
		_axeTarget.transform.forward = Camera.main.transform.forward;
		var vectorToPlayer = SceneIsland.instance.player.position - position;
		// The sprite sits 20 units from the target toward the player and 5 units up, facing along
		// the camera's forward.
		_axeTarget.transform.position = position + vectorToPlayer.normalized * 20 + Vector3.up * 5;
		targetPosition = position;
		gameObject.SetActive(true);
		_animationType = animationType;
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}

	void FixedUpdate()
	{
		// Canvas scale 0.5 and screen point (800, 400) give canvas point (1600, 800).
		Vector3 pos = _camera.WorldToScreenPoint(targetPosition) / canvasScale;

		newPos = pos;
		upDown = 1;
		if (!Behind(targetPosition))
		{
			if (rect.Contains(pos))//если объект внутри канваса
			{
				marker.gameObject.SetActive(false);
				_axeTarget.gameObject.SetActive(true);
				_axeTarget.transform.forward = Camera.main.transform.forward;
				var vectorToPlayer = SceneIsland.instance.player.position - targetPosition;
				_axeTarget.transform.position = targetPosition + vectorToPlayer.normalized * 20 + Vector3.up * 5;
				// Starts four loops of the chosen animation only if none is running.
				if (_lastRoutine == null)
				{
					switch (_animationType)
					{
						case TargetAnimationType.Axe:
							_lastRoutine = StartCoroutine(AxeAnimation(4));
							break;
						case TargetAnimationType.Leaf:
							_lastRoutine = StartCoroutine(LeafAnimation(4));
							break;
						case TargetAnimationType.Spear:
							_lastRoutine = StartCoroutine(SpearAnimation(4));
							break;
					}
				}
			}
			else
			{
				//если вне канваса, камера смотрит на цель
				if (_lastRoutine != null)
				{
					StopCoroutine(_lastRoutine);
					_lastRoutine = null;
				}
				_axeTarget.gameObject.SetActive(false);
				marker.gameObject.SetActive(true);
				textParentAngle = -90;
				markerIcon.sprite = arrowSprite;
			}
		}
		else
		{
			textParentAngle = -90;
			_axeTarget.gameObject.SetActive(false);
			marker.gameObject.SetActive(true);
			// WorldToScreenPoint mirrors points behind the camera through the screen centre;
			// mirroring x back across the width restores the side, and the marker pins to the top
			// or bottom edge.
			pos = new Vector3(width - pos.x, -pos.y, -pos.z);//если объект за камерой
			var camPos = _camera.transform.position;
			// A target below the camera pins the marker to the bottom edge; one above pins it to
			// the top with upDown -1 to flip the rotation.
			if (camPos.y > targetPosition.y)
			{
				newPos = new Vector3(pos.x, 0, 0);
			}
			else
			{
				upDown = -1;
				newPos = new Vector3(pos.x, height, 0);
			}

			markerIcon.sprite = upDownSprite;
		}
		float border = transform.sizeDelta.x / 2;
		// Keeps the marker inside the canvas by half its own width scaled by down_scale.
		newPos.x = Mathf.Clamp(newPos.x, border * down_scale, width - border * down_scale);
		newPos.y = Mathf.Clamp(newPos.y, border * down_scale, height - border * down_scale);

		var dist = Vector3.Distance(_camera.transform.position, targetPosition);
		// Size shrinks by one unit per four of camera distance: 60 gives 35, and 100 or more
		// clamps to minSize 25.
		float curSize = maxSize - (dist / 4);
		curSize = Mathf.Clamp(curSize, minSize, maxSize);
		transform.sizeDelta = new Vector2(curSize, curSize);

		// The angle points from the pinned marker toward the projected target; inside the canvas
		// the rotation is reset to none.
		Vector3 delta = pos - newPos;
		float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.AngleAxis(angle * upDown, Vector3.forward);
		if (rect.Contains(pos))
		{
			transform.rotation = Quaternion.identity;
		}
		var distToPlayer = Vector3.Distance(SceneIsland.instance.player.position, targetPosition);
		// Distance is shown divided by ten with two decimals, so 123 units reads 12.30.
		textDist.text = (distToPlayer / 10).ToString("F2");
		textParent.transform.localRotation = Quaternion.Euler(0, 0, textParentAngle);
		textDist.transform.rotation = Quaternion.Euler(0, 0, 0);
		transform.anchoredPosition = newPos;
		// Coming within MIN_DIST of the target raises the found event and deactivates this object,
		// which ends FixedUpdate.
		if (distToPlayer < MIN_DIST)
		{
			WorldEvents.TargetFind();
			Disable();
		}
	}

	private bool Behind(Vector3 point)
	{
		Vector3 fwd = _camera.transform.TransformDirection(Vector3.forward);
		Vector3 toTarget = point - _camera.transform.position;

		// A negative dot product with the camera's forward means the point is behind the camera
		// plane.
		return Vector3.Dot(fwd, toTarget) < 0;
	}

	/// <summary>
	/// Shows one sprite per frame, cycling the list iterations times.
	/// </summary>
	public IEnumerator AxeAnimation(int iterations)
	{
		for (int i = 0; i < iterations; i++)
			foreach (var sprite in AxeAnimationSprites)
			{
				_axeSpriteRenderer.sprite = sprite;
				yield return new WaitForEndOfFrame(); 
			} 
	}

	public IEnumerator LeafAnimation(int iterations)
	{
		for (int i = 0; i < iterations; i++)
			foreach (var sprite in LeafAnimationSprites)
			{
				_axeSpriteRenderer.sprite = sprite;
				yield return new WaitForEndOfFrame(); 
			}
	}

	public IEnumerator SpearAnimation(int iterations)
	{
		for (int i = 0; i < iterations; i++)
			foreach (var sprite in SpearAnimationSprites)
			{
				_axeSpriteRenderer.sprite = sprite;
				yield return new WaitForEndOfFrame();
			}
	}

	void OnDisable()
	{
		// Deactivating the object also stops its coroutines, so the handle is cleared to let the
		// next view start a new animation.
		if (_axeTarget)
		{
			_axeTarget.gameObject.SetActive(false);
		}
        _lastRoutine = null;
    }

	public enum TargetAnimationType
	{
		Axe,
		Leaf,
		Spear
	}
    
    /// <summary>
    /// Arrival radius in world units, shared by all instances.
    /// </summary>
    public static float MIN_DIST = 30;
}
