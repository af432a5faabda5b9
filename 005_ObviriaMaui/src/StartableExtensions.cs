/*
 * Walks a page's visual tree depth-first and awaits SuperStart on each element that implements
 * IStartable, parents before their children. Layouts recurse into every child, and ScrollView,
 * ContentView and Border recurse into their single Content; any other element ends the walk.
 * Exceptions from a child are logged so that its siblings still start.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Obviria.Core;
using Obviria.Core.Data;

namespace Obviria.Maui;

public static class StartableExtensions
{

	/// <summary>
	/// To use with MainPage constructor. See main page to use as startable example.
	/// </summary>
	/// <param name="page">Will launch stratable implementing in all descendant elements.</param>
	public static async void StartStartablesAsync(this ContentPage page)
	{
		// The method is async void, so exceptions must be logged here because none can reach the
		// caller.
		try
		{
			await StartStartablesAsync(page.Content);
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}
	public static async Task StartStartablesAsync(Element element)
	{
		if (element is IStartable startableElement)
		{
			await startableElement.SuperStart();
		}

		if (element is Layout layout)
		{
			foreach (var i in layout.Children)
			{
				if (i is Element child)
				{
					try
					{
						await StartStartablesAsync(child);
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
					}
				}
			}
		}
		else
		{
			Element inner = element switch
			{
				ScrollView scroll => scroll.Content,
				ContentView contentView => contentView.Content,
				Border border => border.Content,
				_ => null
			};
			if (inner != null)
			{
				try
				{
					await StartStartablesAsync(inner);
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
				}
			}
		}
	}



	/// <summary>
	/// Climbs the Parent chain and returns the nearest Page ancestor, or null if there is none.
	/// </summary>
	static Page GetParentPage(Element element)
	{

		if (element == null) return null;

		var parent = element.Parent;

		while (parent != null)
		{
			if (parent is Page)
			{
				return parent as Page;
			}
			parent = parent.Parent;
		}

		return parent as Page;
	}
} 
