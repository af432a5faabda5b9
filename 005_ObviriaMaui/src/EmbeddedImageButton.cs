/*
 * Loads an ImageButton's picture from a resource embedded in an assembly, chosen by a string of
 * the form assembly#resource. Setting that string, by binding or through the property, finds the
 * first loaded assembly whose full name starts with the part before '#'. TintedImage only carries
 * a bindable TintColor that defaults to black.
 */
using System.Linq;
using Microsoft.Maui.Controls.Internals;


namespace Obviria.Maui;

public class EmbeddedImageButton : ImageButton
{
    public EmbeddedImageButton()
    {
    }

    public static readonly BindableProperty EmbeddedImagePathProperty = BindableProperty.Create("EmbeddedImagePath", typeof(string), typeof(EmbeddedImageButton), "pouet",
        propertyChanged: OnEmbeddedImagePathChanged);

    public string EmbeddedImagePath
    {
        get { return (string)GetValue(EmbeddedImagePathProperty); }
        set 
        { 
            SetValue(EmbeddedImagePathProperty, value);

            SetEmbeddedImagePath(value);
        }
    }

    static void OnEmbeddedImagePathChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var imageButton = (EmbeddedImageButton)bindable;
        var imagePath = newValue as string;
        if (imagePath != null)
            imageButton.SetEmbeddedImagePath(imagePath);
    }

    void SetEmbeddedImagePath(string fullImagePath)
    {
        // The path needs a '#' separator: for "App#App.img.png", assemblyName is "App" and
        // imagePath is "App.img.png".
        var split = fullImagePath.Split('#');
        var assemblyName = split[0];
        var imagePath = split[1];

        // This is a prefix match, so the first loaded assembly whose name begins with it wins, and
        // no match gives null.
        var resourceAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(ass => ass.FullName.StartsWith(assemblyName));

        var imagesource = ImageSource.FromResource(imagePath, resourceAssembly);

        Source = imagesource;
    }
}

public class TintedImage : Image
{
    public static readonly BindableProperty TintColorProperty =
        BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(TintedImage), Colors.Black);

    public Color TintColor
    {
        get => (Color)GetValue(TintColorProperty);
        set => SetValue(TintColorProperty, value);
    }
}
