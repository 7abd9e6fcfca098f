/*
 * Controls a hoop built from four sprite layers and several box colliders. SetFired tints every
 * layer black and SetNormalSprites restores a white tint, which shows the sprites' own colors. The
 * collider methods switch all hoop colliders on or off together. GoLeft and GoRight start a
 * coroutine that slides the hoop sideways each frame until it reaches the given x.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pota : MonoBehaviour
{
    public SpriteRenderer pota;
    public SpriteRenderer potaArka;
    public SpriteRenderer potaOn;
    public SpriteRenderer potaFile;

    public BoxCollider2D potaArkaCollider;
    public BoxCollider2D potaOnCollider;
    public BoxCollider2D potaIcUst;
    public BoxCollider2D potaIcAlt;

    private Transform _transform;

    /// <summary>
    /// Horizontal speed in world units per second, scaled by Time.deltaTime in both move
    /// coroutines.
    /// </summary>
    private float speed = 12f;

    private void Awake()
    {
        // Cached in Awake so the move coroutines do not look up the Transform every frame.
        _transform = GetComponent<Transform>();
    }

    public void SetFired()
    {
        pota.color = new Color(0f, 0f, 0f, 1f);
        potaArka.color = new Color(0f, 0f, 0f, 1f);
        potaOn.color = new Color(0f, 0f, 0f, 1f);
        potaFile.color = new Color(0f, 0f, 0f, 1f);
    }

    public void SetNormalSprites()
    {
        pota.color = new Color(1f, 1f, 1f, 1f);
        potaArka.color = new Color(1f, 1f, 1f, 1f);
        potaOn.color = new Color(1f, 1f, 1f, 1f);
        potaFile.color = new Color(1f, 1f, 1f, 1f);
    }

    public void SetCollidersEnable()
    {
        // Covers every BoxCollider2D on the main sprite's object, however many there are, and then
        // the four separately assigned colliders.
        BoxCollider2D[] potaCollider = pota.GetComponents<BoxCollider2D>();
        foreach (BoxCollider2D col in potaCollider)
        {
            col.enabled = true;
        }

        potaArkaCollider.enabled = true;
        potaOnCollider.enabled = true;
        potaIcUst.enabled = true;
        potaIcAlt.enabled = true;
    }
    public void SetColliderDisable()
    {
        BoxCollider2D[] potaCollider = pota.GetComponents<BoxCollider2D>();
        foreach (BoxCollider2D col in potaCollider)
        {
            col.enabled = false;
        }

        potaArkaCollider.enabled = false;
        potaOnCollider.enabled = false;
        potaIcUst.enabled = false;
        potaIcAlt.enabled = false;
    }

    public void GoLeft(float border)
    {
        StartCoroutine(GoToLeft(border));
    }

    public void GoRight(float border)
    {
        StartCoroutine(GoToRight(border));
    }

    private IEnumerator GoToLeft(float border)
    {
        while (true)
        {
            _transform.position += new Vector3(-speed, 0, 0) * Time.deltaTime;
            // A frame's step can pass the border, so x is snapped back onto it. At x 1.0, border
            // 0.9 and a 0.016 s frame, the 0.192 step lands at 0.808 and x is set to 0.9; z is
            // reset to 0.
            if (_transform.position.x <= border)
            {
                _transform.position = new Vector3(border, _transform.position.y, 0);
                yield break;
            }
            yield return null;
        }
    }

    private IEnumerator GoToRight(float border)
    {
        while (true)
        {
            _transform.position += new Vector3(speed, 0, 0) * Time.deltaTime;
            if (_transform.position.x >= border)
            {
                _transform.position = new Vector3(border, _transform.position.y, 0);
                yield break;
            }
            yield return null;
        }
    }
}
