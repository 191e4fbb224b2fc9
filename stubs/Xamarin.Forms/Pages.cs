// Stand-in for Xamarin.Forms: pages, navigation, the application and its alerts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PopToRootAsync();
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        void InsertPageBefore(Page page, Page before);
        void RemovePage(Page page);
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);

        bool appeared;

        public Page()
        {
            ToolbarItems = new ElementCollection<ToolbarItem>(this);
            Navigation = new PageNavigation(this);
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        public IList<ToolbarItem> ToolbarItems { get; }

        public INavigation Navigation { get; }

        /// <summary>
        /// Shows no dialog: the alert is queued in Application's shared list, and the task finishes
        /// only when Answer is called on that entry, as listed by PendingAlerts.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel) => Application.ShowAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Application.ShowAlert(title, message, accept, cancel);

        protected virtual void OnAppearing() { }

        /// <summary>
        /// Always false here; Xamarin.Forms' Page pops itself when it is a modal page of the
        /// application rather than its MainPage.
        /// </summary>
        protected virtual bool OnBackButtonPressed() => false;

        // The phone's back button: true when the page (or its navigation) handled it.
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public virtual void SendAppearing()
        {
            if (appeared)
                return;
            appeared = true;
            OnAppearing();
        }

        /// <summary>
        /// Only clears the flag; this stub has no OnDisappearing or Disappearing event, which
        /// Xamarin.Forms calls and raises here, nor the Appearing event raised alongside
        /// OnAppearing.
        /// </summary>
        public virtual void SendDisappearing()
        {
            if (!appeared)
                return;
            appeared = false;
        }

        internal bool HasAppeared => appeared;

        internal override IEnumerable<BindableObject> ContextChildren() => base.ContextChildren().Concat(ToolbarItems);
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (bindable, oldValue, newValue) => { Release(oldValue); ((Element)bindable).Adopt(newValue); });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<BindableObject> ContextChildren()
        {
            foreach (var child in base.ContextChildren())
                yield return child;
            if (Content != null)
                yield return Content;
        }
    }

    public class NavigationPage : Page
    {
        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root)
        {
            stack.Add(root);
            root.Parent = this;
        }

        public Page CurrentPage => stack.LastOrDefault();
        public Page RootPage => stack.FirstOrDefault();

        internal IReadOnlyList<Page> Stack => stack;

        public override void SendAppearing()
        {
            base.SendAppearing();
            CurrentPage?.SendAppearing();
        }

        public override void SendDisappearing()
        {
            CurrentPage?.SendDisappearing();
            base.SendDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
                return true;
            if (stack.Count > 1)
            {
                Pop();
                return true;
            }
            return false;
        }

        /// <summary>
        /// There is no check for a page that already has a parent, which Xamarin.Forms rejects with
        /// an InvalidOperationException.
        /// </summary>
        internal void Push(Page page)
        {
            var old = CurrentPage;
            stack.Add(page);
            page.Parent = this;
            if (HasAppeared)
            {
                old?.SendDisappearing();
                page.SendAppearing();
            }
        }

        internal Page Pop()
        {
            if (stack.Count < 2)
                return null;
            var page = CurrentPage;
            stack.RemoveAt(stack.Count - 1);
            page.SendDisappearing();
            page.Parent = null;
            if (HasAppeared)
                CurrentPage.SendAppearing();
            return page;
        }

        internal void PopToRoot()
        {
            if (stack.Count < 2)
                return;
            var top = CurrentPage;
            foreach (var page in stack.Skip(1).ToList())
            {
                stack.Remove(page);
                page.Parent = null;
            }
            top.SendDisappearing();
            if (HasAppeared)
                CurrentPage.SendAppearing();
        }

        internal void InsertBefore(Page page, Page before)
        {
            if (!stack.Contains(before))
                throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            if (stack.Contains(page))
                throw new ArgumentException("Cannot insert page which is already in the navigation stack", nameof(page));
            stack.Insert(stack.IndexOf(before), page);
            page.Parent = this;
        }

        internal void Remove(Page page)
        {
            if (page == CurrentPage && page == RootPage)
                throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
            if (page == CurrentPage)
            {
                Pop();
                return;
            }
            if (!stack.Remove(page))
                throw new ArgumentException("Page to remove must be contained on this Navigation Page", nameof(page));
            page.Parent = null;
        }
    }

    // A page's navigation: the stack of its nearest NavigationPage, and the application's modal stack.
    internal sealed class PageNavigation : INavigation
    {
        readonly Page page;

        public PageNavigation(Page page) { this.page = page; }

        NavigationPage lastOwner;

        // A page removed from its stack keeps the navigation of the NavigationPage it was in.
        NavigationPage Owner
        {
            get
            {
                for (Element element = page; element != null; element = element.Parent)
                    if (element is NavigationPage navigationPage)
                        return lastOwner = navigationPage;
                return lastOwner;
            }
        }

        NavigationPage RequireOwner(string operation) =>
            Owner ?? throw new InvalidOperationException(operation + " is not supported globally on Android, please use a NavigationPage.");

        static Application App => Application.Current ?? throw new InvalidOperationException("No application.");

        public IReadOnlyList<Page> NavigationStack => Owner?.Stack ?? (IReadOnlyList<Page>)new Page[0];
        public IReadOnlyList<Page> ModalStack => Application.Current?.Modals ?? (IReadOnlyList<Page>)new Page[0];

        public Task PushAsync(Page page)
        {
            RequireOwner("PushAsync").Push(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => Task.FromResult(RequireOwner("PopAsync").Pop());

        public Task PopToRootAsync()
        {
            RequireOwner("PopToRootAsync").PopToRoot();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The animated flag is ignored and the page shows at once.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            App.PushModal(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => Task.FromResult(App.PopModal());

        public void InsertPageBefore(Page page, Page before) => RequireOwner("InsertPageBefore").InsertBefore(page, before);

        public void RemovePage(Page page) => RequireOwner("RemovePage").Remove(page);
    }

    public sealed class AlertRequest
    {
        readonly TaskCompletionSource<bool> answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public string Title, Message, Accept, Cancel;

        internal Task<bool> Task => answer.Task;

        // The user's choice (true for Accept); the awaiting code goes on on the UI thread.
        public void Answer(bool accepted)
        {
            UiThread.Run(() =>
            {
                Application.RemoveAlert(this);
                answer.TrySetResult(accepted);
            });
        }
    }

    public class Application : Element
    {
        static readonly List<AlertRequest> alerts = new List<AlertRequest>();
        readonly List<Page> modals = new List<Page>();
        Page mainPage;

        /// <summary>
        /// Besides setting Current, as Xamarin.Forms does, this clears the shared alert list, so
        /// alerts still pending from an earlier application no longer appear in PendingAlerts.
        /// </summary>
        public Application()
        {
            Current = this;
            lock (alerts)
                alerts.Clear();
            UiThread.ForgetOperations();
        }

        public static Application Current { get; set; }

        public Page MainPage
        {
            get => mainPage;
            // Accepts null; Xamarin.Forms throws ArgumentNullException for a null MainPage.
            set
            {
                var old = mainPage;
                if (old == value)
                    return;
                old?.SendDisappearing();
                if (old != null)
                    old.Parent = null;
                mainPage = value;
                if (value != null)
                {
                    value.Parent = this;
                    if (modals.Count == 0)
                        value.SendAppearing();
                }
                OnPropertyChanged(nameof(MainPage));
            }
        }

        internal IReadOnlyList<Page> Modals => modals;

        // What is on screen: the top modal page, else the main page, through NavigationPages to their current page.
        public static Page TopPage
        {
            get
            {
                var app = Current;
                if (app == null)
                    return null;
                var page = app.modals.Count > 0 ? app.modals[app.modals.Count - 1] : app.MainPage;
                while (page is NavigationPage navigationPage)
                    page = navigationPage.CurrentPage;
                return page;
            }
        }

        public static IReadOnlyList<AlertRequest> PendingAlerts
        {
            get
            {
                lock (alerts)
                    return alerts.ToList();
            }
        }

        internal static bool HasPendingAlerts
        {
            get
            {
                lock (alerts)
                    return alerts.Count > 0;
            }
        }

        internal static Task<bool> ShowAlert(string title, string message, string accept, string cancel)
        {
            var alert = new AlertRequest { Title = title, Message = message, Accept = accept, Cancel = cancel };
            lock (alerts)
                alerts.Add(alert);
            return alert.Task;
        }

        internal static void RemoveAlert(AlertRequest alert)
        {
            lock (alerts)
                alerts.Remove(alert);
        }

        internal void PushModal(Page page)
        {
            var old = modals.Count > 0 ? modals[modals.Count - 1] : MainPage;
            modals.Add(page);
            page.Parent = this;
            old?.SendDisappearing();
            page.SendAppearing();
        }

        internal Page PopModal()
        {
            if (modals.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            page.SendDisappearing();
            page.Parent = null;
            var revealed = modals.Count > 0 ? modals[modals.Count - 1] : MainPage;
            revealed?.SendAppearing();
            return page;
        }

        protected virtual void OnStart() { }

        // Called by the host at the phone's start.
        public void SendStart() => OnStart();
    }
}
