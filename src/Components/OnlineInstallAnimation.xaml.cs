/*
 * Plays a slideshow of installer images and rebuilds it whenever the UI culture changes. Each
 * culture change starts a background worker running DownloadThread. The worker asks GetSlidesFunc
 * for slides and drops its work if the installer language changed in the meantime. Otherwise,
 * under AnimationUpdateMutex, it clears the old canvases and storyboard animations on the UI
 * dispatcher, then creates one named canvas with slide-in and slide-out animations per slide.
 * SetProgress raises the Start routed event once per run, and ResetProgress raises Reset and
 * re-arms it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.UI.Utils;
using Quaretix.Installer.Utils;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.Shared.V1.Extensions;
using EventManager=System.Windows.EventManager;

namespace Quaretix.Installer.Components
{
    public partial class OnlineInstallAnimation : IInstallAnimation
    {
        #region Fields

        /// <summary>
        /// Length of each individual scroll or fade animation, one second.
        /// </summary>
        private static readonly Duration AnimationSpeed = new Duration(new TimeSpan(0, 0, 0, 1));
        /// <summary>
        /// Gap between slide changes: slide n starts entering at n times four seconds.
        /// </summary>
        private static readonly TimeSpan SlideDuration = new TimeSpan(0, 0, 0, 4);

        public static readonly RoutedEvent ResetEvent = EventManager.RegisterRoutedEvent("Reset",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(OnlineInstallAnimation));

        public static readonly RoutedEvent StartEvent = EventManager.RegisterRoutedEvent("Start",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(OnlineInstallAnimation));


        /// <summary>
        /// Set by SetProgress after it raises Start and cleared by ResetProgress, so Start fires at
        /// most once between resets.
        /// </summary>
        private bool _started;
        /// <summary>
        /// Starts at -1 so the first SetProgress call, even with 0, passes the percent check;
        /// ResetProgress leaves it unchanged.
        /// </summary>
        private int _lastPercent = -1;
        private ZThread _worker;
        /// <summary>
        /// Held while a worker tears down and rebuilds the slides, so two quick culture changes
        /// cannot interleave that work; both dispatcher calls inside use synchronous Invoke, so the
        /// UI work finishes before the lock is released.
        /// </summary>
        public object AnimationUpdateMutex = new object();

        #endregion

        #region Events handling

        public event RoutedEventHandler Reset
        {
            add { AddHandler(ResetEvent, value); }
            remove { RemoveHandler(ResetEvent, value); }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Start")]
        public event RoutedEventHandler Start
        {
            add { AddHandler(StartEvent, value); }
            remove { RemoveHandler(StartEvent, value); }
        }

        #endregion

        [CanBeNull]
        public Func<SlidesDefinition> GetSlidesFunc { get; set; }

        private Storyboard StartStoryboard => (Storyboard)Resources["StartStoryboard"];
        private Storyboard ResetStoryboard => (Storyboard)Resources["ResetStoryboard"];

        public OnlineInstallAnimation()
        {
            InitializeComponent();
            UI.Utils.Localization.UiCultureChanged += LocalizationOnUiCultureChanged;
        }

        private void LocalizationOnUiCultureChanged(object sender, EventArgs e)
        {
            // Each culture change creates and starts its own background worker, passing the
            // current language as the start argument.
            _worker = new ZThread(DownloadThread)
            {
                Name = "OnlineInstallAnimationDownloadThread",
                IsBackground = true
            };

            _worker.Start(UI.Utils.Localization.GetLanguage());
        }


        public void DownloadThread(object o)
        {
            try
            {
                // Read before the possibly slow GetSlidesFunc call and compared afterwards, so a
                // worker whose language was replaced during the fetch returns without touching the
                // UI.
                var language = Globals.InstallerSettings.Language;

                var slidesDef = new SlidesDefinition();
                try
                {
                    // A missing function, a null result or a thrown exception all leave an empty
                    // definition, and a null Slides list is replaced below, so later code can rely
                    // on a non-null list.
                    slidesDef = GetSlidesFunc?.Invoke() ?? new SlidesDefinition();
                }
                catch(Exception e)
                {
                    e.Log();
                }

                if (slidesDef.Slides == null)
                    slidesDef.Slides = new List<Slide>();

                var slideCounter = 0;

                if(language != Globals.InstallerSettings.Language)
                    return;

                lock(AnimationUpdateMutex)
                {
                    Application.Current?.Dispatcher?.Invoke(
                        () =>
                        {
                            // Raises Reset and clears _started before the old slides are removed,
                            // so a later SetProgress call can raise Start again for the new
                            // slides.
                            ResetProgress();
                            foreach(Canvas child in MainCanvas.Children)
                            {
                                // Names must be unregistered before the canvases are dropped;
                                // otherwise registering S0, S1 and so on again during the rebuild
                                // would fail because the name scope still holds them.
                                UnregisterName(child.Name);
                                foreach(UIElement grandchild in child.Children)
                                {
                                    BindingOperations.ClearBinding(grandchild, WidthProperty);
                                    BindingOperations.ClearBinding(grandchild, HeightProperty);
                                }
                            }
                            MainCanvas.Children.Clear();
                            StartStoryboard.Children.Clear();
                            ResetStoryboard.Children.Clear();
                        } );

                    // With no slides the control stays empty and StartStoryboard has no
                    // animations.
                    if(!slidesDef.Slides.Any())
                        return;

                    // With more than one slide the first is appended again, so the sequence ends
                    // on the image it began with; a single slide gets no copy and no animations.
                    if(slidesDef.Slides.Count > 1)
                        slidesDef.Slides.Add(slidesDef.Slides.First());

                    Application.Current?.Dispatcher?.Invoke(
                        () =>
                        {
                            // With three slides the list now holds four, giving (4 - 1) * 4000 +
                            // 1000 = 13000 ms: the appended copy starts entering at 12000 ms and
                            // finishes one AnimationSpeed later.
                            StartStoryboard.Duration = new Duration(TimeSpan.FromMilliseconds(((slidesDef.Slides.Count - 1) * SlideDuration.TotalMilliseconds) + AnimationSpeed.TimeSpan.TotalMilliseconds));

                            foreach(var slide in slidesDef.Slides)
                            {
                                // The names S0, S1, and so on are what the animations below use as
                                // Storyboard.TargetName, resolved through RegisterName.
                                var elementName = $"S{slideCounter}";
                                // A slide whose file is absent still gets an empty Image and its
                                // own time slot, so the timing of later slides does not shift.
                                var image = !File.Exists(slide.Path)
                                                ? new Image()
                                                : new Image { Source = new BitmapImage(new Uri(slide.Path)) };

                                // Only the first canvas starts visible; the others stay
                                // transparent until their fade-in begins.
                                var canvas = new Canvas
                                {
                                    Name = elementName,
                                    Opacity = slideCounter == 0 ? 1 : 0
                                };

                                canvas.Children.Add(image);

                                image.SetBinding(WidthProperty,
                                    new Binding("Width") {Source = this});
                                image.SetBinding(HeightProperty,
                                    new Binding("Height") {Source = this});

                                RegisterName(elementName, canvas);
                                MainCanvas.Children.Add(canvas);

                                if(slidesDef.Slides.Count > 1)
                                {
                                    TimeSpan beginTime;
                                    DoubleAnimation animation;

                                    if(slideCounter != 0) //I take begin time of previous slide Scroll Out animation and set this canvas Scroll In animation to the past.
                                    {
                                        // For slide 2 this is 8000 ms, the moment slide 1 begins
                                        // its scroll-out, so the entry from x = 600 and the exit
                                        // to x = -600 run together for one second.
                                        beginTime = TimeSpan.FromMilliseconds(SlideDuration.TotalMilliseconds * slideCounter);

                                        animation = new DoubleAnimation(600, 0, AnimationSpeed) { BeginTime = beginTime };
                                        animation.SetValue(Storyboard.TargetNameProperty, elementName);
                                        animation.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(Canvas.LeftProperty));
                                        StartStoryboard.Children.Add(animation);

                                        animation = new DoubleAnimation(0, 1, AnimationSpeed) { BeginTime = beginTime };
                                        animation.SetValue(Storyboard.TargetNameProperty, elementName);
                                        animation.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(OpacityProperty));
                                        StartStoryboard.Children.Add(animation);
                                    }

                                    // The last canvas, which is the copy of the first slide, only
                                    // scrolls in and stays in place at the end.
                                    if(slideCounter != slidesDef.Slides.Count - 1)
                                    {
                                        beginTime = TimeSpan.FromMilliseconds(SlideDuration.TotalMilliseconds * (slideCounter + 1));

                                        animation = new DoubleAnimation(0, -600, AnimationSpeed) { BeginTime = beginTime };
                                        animation.SetValue(Storyboard.TargetNameProperty, elementName);
                                        animation.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(Canvas.LeftProperty));
                                        StartStoryboard.Children.Add(animation);

                                        animation = new DoubleAnimation(1, 0, AnimationSpeed) { BeginTime = beginTime };
                                        animation.SetValue(Storyboard.TargetNameProperty, elementName);
                                        animation.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(OpacityProperty));
                                        StartStoryboard.Children.Add(animation);
                                    }
                                }

                                slideCounter++;
                            }
                        } );
                }
            }
            catch(Exception e)
            {
                // A ThreadAbortException from aborting the worker is not logged; any other failure
                // is logged and the worker ends.
                if(!e.Is<ThreadAbortException>())
                    e.Log();
            }
        }

        public void SetProgress(int percent)
        {
            // Lower percentages are ignored, and once started, further calls return early:
            // SetProgress(10) raises Start, and SetProgress(20) then does nothing until
            // ResetProgress runs.
            if (percent < _lastPercent || _started)
                return;
            _lastPercent = percent;

            _started = true;
            try
            {
                RaiseEvent(new RoutedEventArgs(StartEvent));
            }
            catch
            {}
        }

        public void ResetProgress()
        {
            try
            {
                RaiseEvent(new RoutedEventArgs(ResetEvent));
            }
            catch
            {}

            // _started is cleared even when raising Reset threw.
            _started = false;
        }
    }
}
