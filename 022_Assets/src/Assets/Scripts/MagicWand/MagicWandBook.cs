/*
 * Declares contracts for page clients, pixel-to-canvas conversion and new-page listeners, plus a
 * choice of how often a trigger fires.
 */
using UnityEngine;
using UnityEngine.UI;
using CurlysWeather;

namespace Acronym.MagicWand {
public interface IMagicWandPageClient
{
	void SetPage(MagicWandPage page);
}

public interface IPixelToCanvas
{
	Vector2 PixelToCanvas(Vector2 pixels);
}

public interface IMagicWandBookListener
{
	void NewBookPage(int pageNumber);
}

public enum Trigger
{
	EveryTime,
	OncePerPage,
	OncePerBook,
}

}
