// Stand-in for Xamarin.Forms: Element, VisualElement, View, the content property attribute and child collections.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class Element : BindableObject
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        Element parent;

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value)
                    return;
                parent = value;
                OnPropertyChanged(nameof(Parent));
            }
        }

        /// <summary>
        /// A name that is already registered is overwritten here; Xamarin.Forms' name scope throws
        /// an ArgumentException for it.
        /// </summary>
        public void RegisterName(string name, object scopedElement) => names[name] = scopedElement;

        // Looks in this element's name table, then in its parents' ones.
        public T FindByName<T>(string name)
        {
            for (var element = this; element != null; element = element.Parent)
                if (element.names.TryGetValue(name, out var found))
                    return (T)found;
            return default(T);
        }

        // Children that take this element's binding context when they have none of their own.
        internal virtual IEnumerable<BindableObject> ContextChildren() { yield break; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in ContextChildren())
                SetInheritedBindingContext(child, BindingContext);
        }

        internal void Adopt(object child)
        {
            if (child is Element element)
                element.Parent = this;
            if (child is BindableObject bindable)
                SetInheritedBindingContext(bindable, BindingContext);
        }

        internal static void Release(object child)
        {
            if (child is Element element)
                element.Parent = null;
        }
    }

    // A list whose items become children of the owning element.
    internal sealed class ElementCollection<T> : Collection<T>
    {
        readonly Element owner;

        public ElementCollection(Element owner) { this.owner = owner; }

        /// <summary>
        /// Only insertion is overridden, so removing, clearing or replacing an item leaves its
        /// Parent set, and a replacing item is not adopted; Xamarin.Forms clears Parent for a view
        /// removed from Children.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty AnchorXProperty = BindableProperty.Create(nameof(AnchorX), typeof(double), typeof(VisualElement), 0.5d);
        public static readonly BindableProperty AnchorYProperty = BindableProperty.Create(nameof(AnchorY), typeof(double), typeof(VisualElement), 0.5d);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double AnchorX { get => (double)GetValue(AnchorXProperty); set => SetValue(AnchorXProperty, value); }
        public double AnchorY { get => (double)GetValue(AnchorYProperty); set => SetValue(AnchorYProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }

        // No layout is done on a text screen: position and size stay as before any layout.
        public double X => 0;
        public double Y => 0;
        public double Width => -1;
        public double Height => -1;

        /// <summary>
        /// Always returns true and records no focus; Xamarin.Forms returns false when no platform
        /// view takes the request.
        /// </summary>
        public bool Focus()
        {
            return true;
        }

        // Animations: the final value is set at once.
        public Task<bool> FadeTo(double opacity, uint length = 250, Easing easing = null)
        {
            // Changes nothing, as this stub has no Opacity; Xamarin.Forms animates Opacity over
            // length milliseconds.
            return Task.FromResult(false);
        }

        public Task<bool> ScaleTo(double scale, uint length = 250, Easing easing = null)
        {
            // Set at once, ignoring length and easing; Xamarin.Forms animates the change.
            Scale = scale;
            return Task.FromResult(false);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        public View()
        {
            GestureRecognizers = new ElementCollection<IGestureRecognizer>(this);
        }

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }

        public IList<IGestureRecognizer> GestureRecognizers { get; }

        internal override IEnumerable<BindableObject> ContextChildren()
        {
            foreach (var recognizer in GestureRecognizers)
                if (recognizer is BindableObject bindable)
                    yield return bindable;
        }
    }
}
