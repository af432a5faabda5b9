/*
 * Displays one list item bound to a ZoneViewModel. When the binding context changes, the item
 * picks a mode: a spot shows a favorite toggle button, while a zone or a page bitmap shows a
 * thumbnail on a Skia canvas. In thumbnail mode the chosen tile is stored in _Tile and the surface
 * is invalidated, so the paint handler then draws it. The favorite handler toggles the spot in the
 * shared Magma favorites.
 */
using GenDrawing;

using Obviria.Core.Data;

using MELNERIO.Mobile.Business;
using MELNERIO.Mobile.Business.Pages;

using Obviria.Maui.Services;

using Core = Obviria.Core;

using SkiaSharp;
using SkiaSharp.Views.Maui;

using Point = Microsoft.Maui.Graphics.Point;
using Size = Microsoft.Maui.Graphics.Size;
using Path = SkiaSharp.SKPath;
using Rectangle = Obviria.Core.Rectangle2DF;



namespace Obviria.Maui.Views;

public partial class ZonesPagesItem : ContentView
{


	/// <summary>
	/// Null when the binding context is not a ZoneViewModel.
	/// </summary>
	ZoneViewModel _ZoneViewModel;

	/// <summary>
	/// Assigned only in the zone and bitmap branches, so a spot binding keeps whatever tile was set
	/// before.
	/// </summary>
	GenBitmap _Tile;

	
	public ZonesPagesItem()
	{
		InitializeComponent();

	} //  constructor


	protected override async void OnBindingContextChanged()
	{
		base.OnBindingContextChanged();
	
		_ZoneViewModel = BindingContext as ZoneViewModel;

		// Spot takes priority over Zone, and Zone over the page bitmap. If none is set, the
		// indicator keeps running and visibility is left unchanged.
		if (_ZoneViewModel != null)
		{

			if (_ZoneViewModel.Spot != null)
			{
				DaActivityIndicator.IsRunning = false;
				canvasView.IsVisible = false;
				FavoriteButton.IsVisible = true;
			}
			else if (_ZoneViewModel.Zone != null)
			{
				DaActivityIndicator.IsRunning = false;
				canvasView.IsVisible = true;
				FavoriteButton.IsVisible = false;
				_Tile = MELNERIO.Mobile.Business.ZoneThumbnailAccessor.GetZoneThumbnail(_ZoneViewModel.Zone.FID);
				canvasView.InvalidateSurface();
			}
			else if (_ZoneViewModel.PageZoneItem.Bitmap != null)
			{
				_Tile = _ZoneViewModel.PageZoneItem.Bitmap;
				DaActivityIndicator.IsRunning = false;
				canvasView.IsVisible = true;
				FavoriteButton.IsVisible = false;
				canvasView.InvalidateSurface();
			}
		}

	} //  Override


	void canvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
	{

		try
		{
			SKImageInfo info = args.Info;
			SKSurface surface = args.Surface;
			SKCanvas canvas = surface.Canvas;

			Size size = new Microsoft.Maui.Graphics.Size(info.Width, info.Height);

			using (global::GenDrawing.GenGraphics g = new global::GenDrawing.GenGraphics(surface, new  Core.Size2D(info.Width, info.Height), true))
			{
				g.ClearTransparent();


				Path path = new Path();
				// The corner radius is a tenth of the width, e.g. 200 px wide gives 20 px corners.
				float r = info.Width / 10f;
				path.AddRoundRect(new SKRect(0f, 0f, info.Width, info.Height), r, r);
				// The antialiased clip is set on the raw canvas before drawing through g, so the
				// image and the fallback fill share the rounded corners.
				canvas.ClipPath(path, SKClipOperation.Intersect, true);

				Rectangle rect = new Core.Rectangle2DF(0f, 0f, info.Width, info.Height);

				if (_Tile?.Image != null)
				{
					g.DrawImage(_Tile, rect);
				}
				else
				{
					g.FillRectangle(rect, global::GenDrawing.GenColor.FromArgb((byte)150, (byte)170, (byte)200));
				}


			}

		} //  try
		catch (Exception e)
		{
			// Errors are logged and not rethrown out of the paint event.
			Logger.Error(e, "canvasView_PaintSurface");
		}

	} //  Method


	void FavoriteButton_Clicked(object sender, EventArgs e)
	{
		try
		{
			// The spot comes from the button's own binding context, not from _ZoneViewModel.
			SurfSpot? spot = (sender as ImageButton)?.BindingContext  is ZoneViewModel viewModel ? viewModel.Spot : null;
			if (spot == null) { return; }

			bool isFavorite = Magma.Favorites.Contains(spot);

			isFavorite = !isFavorite;

			if (isFavorite)
			{
				Magma.Favorites.Add(spot);
			}
			else
			{
				Magma.Favorites.Remove(spot);
			}

			if (isFavorite)
			{
				FavoriteButton.Source = "favo_oni";
			}
			else
			{
				FavoriteButton.Source = "favo_offi";
			}

			// The message is picked by the new state and formatted with the spot name.
			Toaster.Show(String.Format(!isFavorite ? MELNERIOStrings.FavoriteRemoved : MELNERIOStrings.FavoriteAdded , spot.Name));

			// Listeners are notified before the favorites are written. Any exception in this
			// handler is silently ignored.
			MELNERIO.Mobile.Business.Magma.RaiseFavoritesChanged();
			MELNERIO.Mobile.Business.Magma.WriteFavorites();
		}
		catch
		{

		}

	} //  Method


} //  Class
