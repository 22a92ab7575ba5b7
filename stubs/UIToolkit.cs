// Stand-in for the sprite UI toolkit: a script that owns the sprites made on it, buttons, state
// buttons and a slider known by their image names, and alpha animations over game time. There is
// no art: positions and scales are only stored, and a sprite is on screen while its alpha is above 0.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Each UIToolkit's Update drives Animate on its own sprites, which moves alpha along the eased
/// animation and clears it once game time reaches the end; the static Visible and Tap search the
/// sprites of every toolkit in the scene. A state button advances its image before its handlers
/// run, and a slider clamps the tapped value to 0..1 and ignores a tap that carries none.
/// alphaFromTo stops any running animation, so the chain of that animation ends.
/// </summary>
public class UIToolkit : MonoBehaviour {
	internal readonly List<UISprite> sprites = new List<UISprite>();

	void Update () {
		foreach (UISprite s in sprites) s.Animate();
	}

	static IEnumerable<UISprite> All() {
		return PlayerLoop.SceneObjects().SelectMany(g => g.components.OfType<UIToolkit>()).SelectMany(t => t.sprites);
	}

	internal static IEnumerable<string> Visible() {
		return All().Where(s => s.alpha > 0).Select(s => string.Join(" ", s.Images()) + (s.disabled ? " (disabled)" : ""));
	}

	// The sprite that shows the image and is not disabled gets the tap.
	internal static bool Tap(string image, float? value) {
		UISprite hit = All().FirstOrDefault(s => s.alpha > 0 && !s.disabled && s.Images().Contains(image));
		if (hit == null) return false;
		hit.Touched(value);
		return true;
	}
}

public class UIEdgeOffsets {
	public int top, left, bottom, right;
	public UIEdgeOffsets(int all) : this(all, all, all, all) {}
	public UIEdgeOffsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public enum UISliderLayout { Vertical, Horizontal }

public static class Easing {
	public static class Linear {
		public static float easeIn(float t) { return t; }
		public static float easeOut(float t) { return t; }
	}
}

public class UIAnimation {
	internal float start, duration, from, to;
	internal Func<float, float> ease;
	internal bool running = true;

	public IEnumerator chain() {
		while (running) yield return null;
	}
}

public class UISprite {
	public Vector3 scale = Vector3.one;
	public bool disabled;
	public UIEdgeOffsets highlightedTouchOffsets;
	internal float alpha = 1;
	internal string position = "";
	UIAnimation animation;

	protected UISprite(UIToolkit toolkit) { toolkit.sprites.Add(this); }

	internal virtual string[] Images() { return new string[0]; }
	internal virtual void Touched(float? value) {}

	public void positionFromCenter(float top, float left) { position = "center " + top + " " + left; }
	public void positionFromTop(float top, float left) { position = "top " + top + " " + left; }
	public void positionFromTopLeft(float top, float left) { position = "top left " + top + " " + left; }
	public void positionFromTopRight(float top, float right) { position = "top right " + top + " " + right; }
	public void positionFromBottom(float bottom, float left) { position = "bottom " + bottom + " " + left; }
	public void positionFromBottomRight(float bottom, float right) { position = "bottom right " + bottom + " " + right; }

	public UIAnimation alphaFromTo(float duration, float from, float to, Func<float, float> ease) {
		if (animation != null) animation.running = false;
		alpha = from;
		return animation = new UIAnimation { start = Time.time, duration = duration, from = from, to = to, ease = ease };
	}

	public UIAnimation alphaTo(float duration, float to, Func<float, float> ease) { return alphaFromTo(duration, alpha, to, ease); }

	internal void Animate() {
		if (animation == null) return;
		float t = animation.duration <= 0 ? 1 : Mathf.Clamp01((Time.time - animation.start) / animation.duration);
		alpha = animation.from + (animation.to - animation.from) * animation.ease(t);
		if (t < 1) return;
		animation.running = false;
		animation = null;
	}
}

public class UIButton : UISprite {
	public event Action<UIButton> onTouchUpInside;
	internal string image;

	protected UIButton(UIToolkit toolkit, string image) : base(toolkit) { this.image = image; }

	public static UIButton create(UIToolkit toolkit, string filename, string highlightedFilename, int xPos, int yPos) {
		return new UIButton(toolkit, filename);
	}

	internal override string[] Images() { return new[] { image }; }
	internal override void Touched(float? value) { if (onTouchUpInside != null) onTouchUpInside(this); }
}

// Each tap first moves the button to its next state, which shows that state's image.
public class UIStateButton : UIButton {
	string[] states;
	int state;

	UIStateButton(UIToolkit toolkit, string[] states) : base(toolkit, states[0]) { this.states = states; }

	public static UIStateButton create(UIToolkit toolkit, string[] filenames, string[] highlightedFilenames, int xPos, int yPos) {
		return new UIStateButton(toolkit, filenames);
	}

	internal override void Touched(float? value) {
		state = (state + 1) % states.Length;
		image = states[state];
		base.Touched(value);
	}
}

public class UISlider : UISprite {
	public event Action<UISlider, float> onChange;
	public float value;
	string knob, track;

	UISlider(UIToolkit toolkit, string knob, string track) : base(toolkit) { this.knob = knob; this.track = track; }

	public static UISlider create(UIToolkit toolkit, string knobFilename, string trackFilename, int xPos, int yPos, UISliderLayout layout, int depth, bool knobInFront) {
		return new UISlider(toolkit, knobFilename, trackFilename);
	}

	internal override string[] Images() { return new[] { knob, track }; }

	internal override void Touched(float? tapped) {
		if (tapped == null) return;
		value = Mathf.Clamp01(tapped.Value);
		if (onChange != null) onChange(this, value);
	}
}
