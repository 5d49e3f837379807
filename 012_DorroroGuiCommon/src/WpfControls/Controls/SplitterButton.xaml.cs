/*
 * Implements a splitter whose two buttons collapse or restore the column on one side, and which
 * persists column widths and state through an options manager. Width changes arrive through
 * RightColumnWidth and LeftColumnWidth, whose callbacks copy user-made sizes into the ...Saved
 * properties. A change of State runs UpdateState, which rebuilds both widths from the saved ones
 * according to Orientation, and UpdateMinLimits, which publishes or zeroes the minimum sizes. On
 * Loaded, LoadOptions restores widths and state before saving is switched on; after that,
 * SaveOptions writes them back after each drag, click or state update. Button presses are tracked
 * in two flags that a following drag clears, so only a press released without dragging changes the
 * state.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Velteza.Common.Interfaces;
using Prism.Ioc;

namespace Dorroro.Gui.Common.WpfControls.Controls
{
    /// <summary>
    /// Splitter mit Buttons zum Minimieren und Maximieren
    /// </summary>
    public partial class SplitterButton
    {
        #region Fields and constants
        /// <summary>
        /// Width value that the width callbacks and SaveCurrentValues never store as a saved width.
        /// The test is a difference greater than zero, so only an exact match is skipped.
        /// </summary>
        private const double StarMarker = 1e6;
        /// <summary>
        /// Smallest width used anywhere: a collapsed column gets this many pixels, and the width
        /// callbacks raise any smaller incoming value to it.
        /// </summary>
        private readonly double MinLength = 0.001;
        /// <summary>
        /// Pixel GridLength of MinLength, built once in the constructor and given to the collapsed
        /// column by UpdateState.
        /// </summary>
        private GridLength minimum;

        #region OptionsManager
        /// <summary>
        /// Stays null in design mode. SaveOptions only reaches it after isSaveEnabled is set, which
        /// happens only outside design mode.
        /// </summary>
        private IOptionsManagerV2 optionsManager;
        #endregion

        #region Button-PropertyChangedCallback
        /// <summary>
        /// Set when a press starts on the up button. It is cleared by a drag or after
        /// HandleButtonClick has acted on it, so only a press released without dragging maximizes.
        /// </summary>
        private bool upperButtonPressed;
        /// <summary>
        /// Counterpart of upperButtonPressed for the down button, which triggers
        /// MinimizeContentMove.
        /// </summary>
        private bool lowerButtonPressed;
        /// <summary>
        /// Remains false until the first LoadOptions in Loaded has finished. This keeps the restore
        /// from writing the just-read values back, and keeps anything from being saved in design
        /// mode.
        /// </summary>
        private bool isSaveEnabled;
        #endregion
        #endregion

        #region Properties

        #region Mininmum Length

        #region IsSavingChanges

        /// <summary>
        /// When false, SaveOptions writes nothing even after loading.
        /// </summary>
        public static readonly DependencyProperty IsSavingChangesProperty =
           DependencyProperty.Register("IsSavingChanges", typeof(bool), typeof(SplitterButton),
                                       new PropertyMetadata(true));

        public bool IsSavingChanges
        {
            get { return (bool)GetValue(IsSavingChangesProperty); }
            set { SetValue(IsSavingChangesProperty, value); }
        }
        #endregion

        #region ActualRightWidth

        public static readonly DependencyProperty ActualRightWidthProperty =
           DependencyProperty.Register("ActualRightWidth", typeof(double), typeof(SplitterButton),
                                       new PropertyMetadata(0.0, PropertyActualWidthChangedCallback));

        public double ActualRightWidth
        {
            get { return (double)GetValue(ActualRightWidthProperty); }
            set { SetValue(ActualRightWidthProperty, value); }
        }

        #endregion

        #region ActualLeftWidth

        public static readonly DependencyProperty ActualLeftWidthProperty =
            DependencyProperty.Register("ActualLeftWidth", typeof(double), typeof(SplitterButton),
                                        new PropertyMetadata(0.0, PropertyActualWidthChangedCallback));

        public double ActualLeftWidth
        {
            get { return (double)GetValue(ActualLeftWidthProperty); }
            set { SetValue(ActualLeftWidthProperty, value); }
        }

        private static void PropertyActualWidthChangedCallback(DependencyObject dependencyObject,
                                                               DependencyPropertyChangedEventArgs args)
        {
        }
        #endregion

        #region Minimum Right Width

        /// <summary>
        /// Requested minimum. It is copied into ActualMinRightWidth at once only while State is
        /// UserDefined; otherwise UpdateMinLimits applies it when the state returns to UserDefined.
        /// </summary>
        public static readonly DependencyProperty MinRightWidthProperty =
            DependencyProperty.Register("MinRightWidth", typeof(double), typeof(SplitterButton),
                                        new PropertyMetadata(0.0, PropertyMinRightWidthChangedCallback));

        public double MinRightWidth
        {
            get { return (double)GetValue(MinRightWidthProperty); }
            set { SetValue(MinRightWidthProperty, value); }
        }

        private static void PropertyMinRightWidthChangedCallback(DependencyObject dependencyObject,
                                                                 DependencyPropertyChangedEventArgs args)
        {
            var splitterButton = dependencyObject as SplitterButton;
            if (splitterButton != null)
                if (splitterButton.State == SplitterState.UserDefined)
                {
                    splitterButton.ActualMinRightWidth = (double)args.NewValue;
                }
        }

        /// <summary>
        /// Effective minimum: equal to MinRightWidth in UserDefined and 0 while Minimized or
        /// Maximized, so a collapsed column is not held at its minimum.
        /// </summary>
        public static readonly DependencyProperty ActualMinRightWidthProperty =
           DependencyProperty.Register("ActualMinRightWidth", typeof(double), typeof(SplitterButton),
                                       new PropertyMetadata(0.0));

        public double ActualMinRightWidth
        {
            get { return (double)GetValue(ActualMinRightWidthProperty); }
            set { SetValue(ActualMinRightWidthProperty, value); }
        }

        #endregion

        #region Minimum Bottom Height

        /// <summary>
        /// Works the same way as MinRightWidth, feeding ActualMinBottomHeight.
        /// </summary>
        public static readonly DependencyProperty MinBottomHeightProperty =
            DependencyProperty.Register("MinBottomHeight", typeof(double), typeof(SplitterButton),
                                        new PropertyMetadata(0.0, PropertyMinBottomHeightChangedCallback));

        public double MinBottomHeight
        {
            get { return (double)GetValue(MinBottomHeightProperty); }
            set { SetValue(MinBottomHeightProperty, value); }
        }

        private static void PropertyMinBottomHeightChangedCallback(DependencyObject dependencyObject,
                                                                   DependencyPropertyChangedEventArgs args)
        {
            var splitterButton = dependencyObject as SplitterButton;
            if (splitterButton != null)
                if (splitterButton.State == SplitterState.UserDefined)
                {
                    splitterButton.ActualMinBottomHeight = (double)args.NewValue;
                }
        }

        public static readonly DependencyProperty ActualMinBottomHeightProperty =
           DependencyProperty.Register("ActualMinBottomHeight", typeof(double), typeof(SplitterButton),
                                       new PropertyMetadata(0.0));

        public double ActualMinBottomHeight
        {
            get { return (double)GetValue(ActualMinBottomHeightProperty); }
            set { SetValue(ActualMinBottomHeightProperty, value); }
        }
        #endregion

        #region Minimum Upper Height

        /// <summary>
        /// Works the same way as MinRightWidth, feeding ActualMinUpperHeight.
        /// </summary>
        public static readonly DependencyProperty MinUpperHeightProperty =
            DependencyProperty.Register("MinUpperHeight", typeof(double), typeof(SplitterButton),
                                        new PropertyMetadata(0.0, PropertyMinUpperHeightChangedCallback));

        public double MinUpperHeight
        {
            get { return (double)GetValue(MinUpperHeightProperty); }
            set { SetValue(MinUpperHeightProperty, value); }
        }

        public static readonly DependencyProperty ActualMinUpperHeightProperty =
           DependencyProperty.Register("ActualMinUpperHeight", typeof(double), typeof(SplitterButton),
                                       new PropertyMetadata(0.0));

        public double ActualMinUpperHeight
        {
            get { return (double)GetValue(ActualMinUpperHeightProperty); }
            set { SetValue(ActualMinUpperHeightProperty, value); }
        }

        private static void PropertyMinUpperHeightChangedCallback(DependencyObject dependencyObject,
                                                                  DependencyPropertyChangedEventArgs args)
        {
            var splitterButton = dependencyObject as SplitterButton;
            if (splitterButton != null)
                if (splitterButton.State == SplitterState.UserDefined)
                {
                    splitterButton.ActualMinUpperHeight = (double)args.NewValue;
                }
        }
        #endregion

        #region Minimum Left Width

        /// <summary>
        /// Works the same way as MinRightWidth, feeding ActualMinLeftWidth.
        /// </summary>
        public static readonly DependencyProperty MinLeftWidthProperty =
            DependencyProperty.Register("MinLeftWidth", typeof(double), typeof(SplitterButton),
                                        new PropertyMetadata(0.0, PropertyMinLeftWidthChangedCallback));

        public double MinLeftWidth
        {
            get { return (double)GetValue(MinLeftWidthProperty); }
            set { SetValue(MinLeftWidthProperty, value); }
        }

        public static readonly DependencyProperty ActualMinLeftWidthProperty =
           DependencyProperty.Register("ActualMinLeftWidth", typeof(double), typeof(SplitterButton),
                                       new PropertyMetadata(0.0));

        public double ActualMinLeftWidth
        {
            get { return (double)GetValue(ActualMinLeftWidthProperty); }
            set { SetValue(ActualMinLeftWidthProperty, value); }
        }

        private static void PropertyMinLeftWidthChangedCallback(DependencyObject dependencyObject,
                                                                DependencyPropertyChangedEventArgs args)
        {
            var splitterButton = dependencyObject as SplitterButton;
            if (splitterButton != null)
                if (splitterButton.State == SplitterState.UserDefined)
                {
                    splitterButton.ActualMinLeftWidth = (double)args.NewValue;
                }
        }
        #endregion

        #endregion

        #endregion

        #region Constructor

        public SplitterButton()
        {
            isSaveEnabled = false;
            IsSplitterEnabled = true;
            // Built before InitializeComponent, so UpdateState always has a collapse length ready.
            minimum = new GridLength(MinLength, GridUnitType.Pixel);

            //Wegen VS2012 Designer entfernt
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Skipped in the designer, leaving the field null. That is harmless there, because
                // Loaded then skips loading and saving stays off.
                optionsManager = ContainerLocator.Container.Resolve<IOptionsManagerV2>();
            }

            // Options are loaded on Loaded rather than here, so that option keys and defaults set
            // in the parent markup are already applied when they are read.
            Loaded += SplitterButton_Loaded;

            // Each finished drag persists the saved widths that the width callbacks recorded
            // during the drag.
            DragCompleted += SplitterButton_DragCompleted;

            InitializeComponent();
        }

        private void SplitterButton_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            SaveOptions();
        }

        private void SplitterButton_Loaded(object sender, RoutedEventArgs e)
        {
            // LoadOptions must run before saving is enabled. Its UpdateState calls SaveOptions,
            // which stays a no-op until the flag is set.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                LoadOptions();
                isSaveEnabled = true;
            }
        }
        #endregion

        #region Properties

        #region Orientation
        /// <summary>
        /// Chooses which column collapses. With LeftFromContent, Minimized collapses the left
        /// column and Maximized collapses the right one; RightFromContent swaps them.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(SplitterOrientation), typeof(SplitterButton),
                new FrameworkPropertyMetadata(SplitterOrientation.LeftFromContent));

        public SplitterOrientation Orientation
        {
            get { return (SplitterOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        #endregion

        #region IsVertical

        public static readonly DependencyProperty IsVerticalProperty =
            DependencyProperty.Register("IsVertical", typeof(bool), typeof(SplitterButton),
                                        new FrameworkPropertyMetadata(false));

        public bool IsVertical
        {
            get { return (bool)GetValue(IsVerticalProperty); }
            set { SetValue(IsVerticalProperty, value); }
        }

        #endregion

        #region IsVisible

        /// <summary>
        /// Defaults to false. Its callback runs only on a change, so the default alone never
        /// minimizes the splitter.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(SplitterButton),
                                        new FrameworkPropertyMetadata(false, IsVisiblePropertyChanged));

        private static void IsVisiblePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplitterButton splitterButton = source as SplitterButton;
           
            if (splitterButton != null)
            {
                // A true value restores the user-defined widths; a false value collapses one side
                // through the Minimized state.
                if (splitterButton.IsVisible)
                {
                    splitterButton.State = SplitterState.UserDefined;
                }
                else
                {
                    splitterButton.State = SplitterState.Minimized;
                }
            }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set
            {
                SetValue(IsVisibleProperty, value);
            }
        }
        #endregion

        #region RightColumnWidth/LeftColumnWidth

        #region RightColumnWidth

        /// <summary>
        /// Width of the right column. Its callback records user-made sizes in RightColumnWidthSaved
        /// while the splitter is enabled.
        /// </summary>
        public static readonly DependencyProperty RightColumnWidthProperty =
            DependencyProperty.Register("RightColumnWidth", typeof(GridLength), typeof(SplitterButton),
                new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star), RightColumnWidthPropertyChanged));

        /// <summary>
        /// Last user-defined right width. It is restored in UserDefined, summed with the left width
        /// when collapsing, and persisted by SaveOptions.
        /// </summary>
        public static readonly DependencyProperty RightColumnWidthSavedProperty =
            DependencyProperty.Register("RightColumnWidthSaved", typeof(GridLength), typeof(SplitterButton),
                new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star)));

        public static readonly DependencyProperty LeftColumnWidthSavedProperty =
            DependencyProperty.Register("LeftColumnWidthSaved", typeof(GridLength), typeof(SplitterButton),
                new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star)));

        /// <summary>
        /// Used by LoadOptions when nothing is stored. Its unit also decides which stored unit is
        /// accepted.
        /// </summary>
        public static readonly DependencyProperty RightColumnWidthDefaultProperty =
            DependencyProperty.Register("RightColumnWidthDefault", typeof(GridLength), typeof(SplitterButton),
                new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star)));

        public static readonly DependencyProperty LeftColumnWidthDefaultProperty =
            DependencyProperty.Register("LeftColumnWidthDefault", typeof(GridLength), typeof(SplitterButton),
                new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star)));

        /// <summary>
        /// Defaults to UserDefined. Every change runs UpdateState and UpdateMinLimits through
        /// StatePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(SplitterState), typeof(SplitterButton),
                new FrameworkPropertyMetadata(SplitterState.UserDefined, StatePropertyChanged));

        /// <summary>
        /// False while Minimized or Maximized. It stops the width callbacks from recording, and
        /// stops the buttons from starting a drag.
        /// </summary>
        public static readonly DependencyProperty IsSplitterEnabledProperty =
            DependencyProperty.Register("IsSplitterEnabled", typeof(bool), typeof(SplitterButton),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Together with IsStateSaved, it must be true for the state to be restored by LoadOptions
        /// or written by SaveOptions.
        /// </summary>
        public static readonly DependencyProperty IsButtonVisibleProperty =
            DependencyProperty.Register("IsButtonVisible", typeof(bool), typeof(SplitterButton),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Option key for the left width. An empty key turns persistence of that column off.
        /// </summary>
        public static readonly DependencyProperty LeftColumnOptionsProperty =
            DependencyProperty.Register("LeftColumnOptions", typeof(string), typeof(SplitterButton),
                new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty RightColumnOptionsProperty =
            DependencyProperty.Register("RightColumnOptions", typeof(string), typeof(SplitterButton),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Option key for the state. An empty key means the state is neither read nor written.
        /// </summary>
        public static readonly DependencyProperty StateOptionsProperty =
            DependencyProperty.Register("StateOptions", typeof(string), typeof(SplitterButton),
                new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsStateSavedProperty =
            DependencyProperty.Register("IsStateSaved", typeof(bool), typeof(SplitterButton),
                new FrameworkPropertyMetadata(true));

        public GridLength RightColumnWidthSaved
        {
            get { return (GridLength)GetValue(RightColumnWidthSavedProperty); }
            set { SetValue(RightColumnWidthSavedProperty, value); }
        }

        public GridLength LeftColumnWidthSaved
        {
            get { return (GridLength)GetValue(LeftColumnWidthSavedProperty); }
            set { SetValue(LeftColumnWidthSavedProperty, value); }
        }

        public GridLength RightColumnWidthDefault
        {
            get { return (GridLength)GetValue(RightColumnWidthDefaultProperty); }
            set { SetValue(RightColumnWidthDefaultProperty, value); }
        }

        public GridLength LeftColumnWidthDefault
        {
            get { return (GridLength)GetValue(LeftColumnWidthDefaultProperty); }
            set { SetValue(LeftColumnWidthDefaultProperty, value); }
        }

        public bool IsSplitterEnabled
        {
            get { return (bool)GetValue(IsSplitterEnabledProperty); }
            set { SetValue(IsSplitterEnabledProperty, value); }
        }

        public SplitterState State
        {
            get { return (SplitterState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public GridLength RightColumnWidth
        {
            get { return (GridLength)GetValue(RightColumnWidthProperty); }
            set { SetValue(RightColumnWidthProperty, value); }
        }

        #endregion
        #region LeftColumnWidth

        public static readonly DependencyProperty LeftColumnWidthProperty =
            DependencyProperty.Register("LeftColumnWidth", typeof(GridLength), typeof(SplitterButton),
                new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star), LeftColumnWidthPropertyChanged));

        public GridLength LeftColumnWidth
        {
            get { return (GridLength)GetValue(LeftColumnWidthProperty); }
            set { SetValue(LeftColumnWidthProperty, value); }
        }

        #endregion

        public string RightColumnOptions
        {
            get { return (string)GetValue(RightColumnOptionsProperty); }
            set { SetValue(RightColumnOptionsProperty, value); }
        }

        /// <summary>
        /// Key for the unit flag stored next to the width, for example "RightPane" becomes
        /// "RightPaneIsStar".
        /// </summary>
        public string RightColumnOptionsType
        {
            get { return RightColumnOptions + "IsStar"; }
        }

        public string LeftColumnOptions
        {
            get { return (string)GetValue(LeftColumnOptionsProperty); }
            set { SetValue(LeftColumnOptionsProperty, value); }
        }

        /// <summary>
        /// Unit-flag key for the left column, built the same way as RightColumnOptionsType.
        /// </summary>
        public string LeftColumnOptionsType
        {
            get { return LeftColumnOptions + "IsStar"; }
        }

        public string StateOptions
        {
            get { return (string)GetValue(StateOptionsProperty); }
            set { SetValue(StateOptionsProperty, value); }
        }

        public bool IsButtonVisible
        {
            get { return (bool)GetValue(IsButtonVisibleProperty); }
            set { SetValue(IsButtonVisibleProperty, value); }
        }

        public bool IsStateSaved
        {
            get { return (bool)GetValue(IsStateSavedProperty); }
            set { SetValue(IsStateSavedProperty, value); }
        }

        /// <summary>
        /// Property Change Methode
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void StatePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Re-applies the new state to the layout first, then adjusts the minimums.
            SplitterButton splitterButton = source as SplitterButton;

            if (splitterButton != null)
            {
                splitterButton.State = (SplitterState)e.NewValue;
                splitterButton.UpdateState();
                splitterButton.UpdateMinLimits();
            }
        }

        /// <summary>
        /// Zeroing the minimums outside UserDefined lets a column shrink to the tiny collapse
        /// width. Returning to UserDefined restores the requested minimums.
        /// </summary>
        private void UpdateMinLimits()
        {
            if (State == SplitterState.UserDefined)
            {
                ActualMinBottomHeight = MinBottomHeight;
                ActualMinRightWidth = MinRightWidth;
                ActualMinUpperHeight = MinUpperHeight;
                ActualMinLeftWidth = MinLeftWidth;
            }
            else
            {
                ActualMinBottomHeight = 0;
                ActualMinRightWidth = 0;
                ActualMinUpperHeight = 0;
                ActualMinLeftWidth = 0;
            }
        }

        /// <summary>
        /// Records user-made right widths. For example, with a saved width of 200 and a new width
        /// of 200.4, the difference is under 1 and nothing changes; a new width of 0.0005 replaces
        /// it with MinLength in the new width's unit.
        /// </summary>
        private static void RightColumnWidthPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplitterButton splitterButton = source as SplitterButton;

            if (splitterButton != null)
            {
                // While the splitter is disabled, the widths come from UpdateState collapsing a
                // side, so they must not overwrite the saved user width.
                if (splitterButton.IsSplitterEnabled)
                {
                    var gridLeng = (GridLength)e.NewValue;

                    // A width equal to StarMarker is never recorded.
                    if (Math.Abs(gridLeng.Value - StarMarker) > 0.0)
                    {
                        // Differences under one unit are ignored, so tiny layout jitter does not
                        // replace the saved width.
                        if (Math.Abs(splitterButton.RightColumnWidthSaved.Value - gridLeng.Value) >= 1.0)
                        {
                            splitterButton.RightColumnWidthSaved = gridLeng.Value > splitterButton.MinLength
                                ? gridLeng
                                : new GridLength(splitterButton.MinLength, gridLeng.GridUnitType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of RightColumnWidthPropertyChanged for the left column and LeftColumnWidthSaved.
        /// </summary>
        private static void LeftColumnWidthPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplitterButton splitterButton = source as SplitterButton;

            if (splitterButton != null)
            {
                if (splitterButton.IsSplitterEnabled)
                {

                    var gridLeng = (GridLength)e.NewValue;

                    if (Math.Abs(gridLeng.Value - StarMarker) > 0.0)
                    {
                        if (Math.Abs(splitterButton.LeftColumnWidthSaved.Value - gridLeng.Value) >= 1.0)
                        {
                            splitterButton.LeftColumnWidthSaved = gridLeng.Value > splitterButton.MinLength
                                                                      ? gridLeng
                                                                      : new GridLength(splitterButton.MinLength,
                                                                                       gridLeng.GridUnitType);
                        }
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Aktualisiert das Layout des Splitterbuttons
        /// </summary>
        private void UpdateState()
        {
            // Disabling first makes the width callbacks ignore the collapse widths below. For
            // example, LeftFromContent with saved left 1* and right 3* gives right 4* and left
            // 0.001 px. The sum always becomes a star value, whatever the saved units were.
            if (State == SplitterState.Minimized)
            {
                IsSplitterEnabled = false;

                if (Orientation == SplitterOrientation.LeftFromContent)
                {
                    RightColumnWidth = new GridLength(RightColumnWidthSaved.Value + LeftColumnWidthSaved.Value,
                                                      GridUnitType.Star);
                    LeftColumnWidth = minimum;
                }

                // Mirror case: the right column collapses and the left one takes the summed star
                // width.
                if (Orientation == SplitterOrientation.RightFromContent)
                {
                    RightColumnWidth = minimum;
                    LeftColumnWidth = new GridLength(RightColumnWidthSaved.Value + LeftColumnWidthSaved.Value,
                                                     GridUnitType.Star);
                }
            }

            // Enabling first is harmless here: assigning the saved widths back makes each callback
            // see a zero difference, so the saved values stay unchanged.
            if (State == SplitterState.UserDefined)
            {
                IsSplitterEnabled = true;
                LeftColumnWidth = LeftColumnWidthSaved;
                RightColumnWidth = RightColumnWidthSaved;
                
            }

            // Maximized collapses the side opposite to Minimized, again after disabling so the
            // callbacks stay quiet.
            if (State == SplitterState.Maximized)
            {
                IsSplitterEnabled = false;

                if (Orientation == SplitterOrientation.LeftFromContent)
                {
                    RightColumnWidth = minimum;
                    LeftColumnWidth = new GridLength(RightColumnWidthSaved.Value + LeftColumnWidthSaved.Value,
                                                     GridUnitType.Star);
                }

                if (Orientation == SplitterOrientation.RightFromContent)
                {
                    RightColumnWidth = new GridLength(RightColumnWidthSaved.Value + LeftColumnWidthSaved.Value,
                                                      GridUnitType.Star);
                    LeftColumnWidth = minimum;
                }
            }
            // Does nothing during LoadOptions and before Loaded, because isSaveEnabled is still
            // false.
            SaveOptions();
        }

        /// <summary>
        /// Action of the down button: UserDefined goes to Minimized, Maximized goes back to
        /// UserDefined, and Minimized stays unchanged because no case matches.
        /// </summary>
        private void MinimizeContentMove()
        {
            switch (State)
            {
                case SplitterState.UserDefined:
                    IsSplitterEnabled = false;
                    // The snapshot must precede the state change, because UpdateState then
                    // overwrites the live widths with collapse values.
                    SaveCurrentValues();
                    State = SplitterState.Minimized;
                    break;
                case SplitterState.Maximized:
                    State = SplitterState.UserDefined;
                    IsSplitterEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Action of the up button: UserDefined goes to Maximized, Minimized goes back to
        /// UserDefined, and Maximized stays unchanged.
        /// </summary>
        private void MaximizeContentMove()
        {
            switch (State)
            {
                case SplitterState.UserDefined:
                    IsSplitterEnabled = false;
                    SaveCurrentValues();
                    State = SplitterState.Maximized;
                    break;
                case SplitterState.Minimized:
                    IsSplitterEnabled = true;
                    State = SplitterState.UserDefined;
                    break;
            }
        }

        /// <summary>
        /// Copies the live widths into the saved ones without the 1-unit threshold the callbacks
        /// use, skipping only a width equal to StarMarker.
        /// </summary>
        private void SaveCurrentValues()
        {
            if (Math.Abs(RightColumnWidth.Value - StarMarker) > 0.0)
            {
                RightColumnWidthSaved = RightColumnWidth;
            }

            if (Math.Abs(LeftColumnWidth.Value - StarMarker) > 0.0)
            {
                LeftColumnWidthSaved = LeftColumnWidth;
            }
        }

        /// <summary>
        /// Speichert die Positionsoptionen.
        /// </summary>
        public void SaveOptions()
        {
            // Writes nothing until Loaded has run LoadOptions, or when IsSavingChanges is off.
            if (isSaveEnabled && IsSavingChanges)
            {
                if (!string.IsNullOrEmpty(LeftColumnOptions))
                {
                    // Width and unit flag are stored under separate keys, and LoadOptions reads
                    // both back.
                    optionsManager.SetOptionValue(LeftColumnOptions, LeftColumnWidthSaved.Value, false);
                    optionsManager.SetOptionValue(LeftColumnOptionsType, LeftColumnWidthSaved.IsStar, false);
                }
                if (!string.IsNullOrEmpty(RightColumnOptions))
                {
                    optionsManager.SetOptionValue(RightColumnOptions, RightColumnWidthSaved.Value, false);
                    optionsManager.SetOptionValue(RightColumnOptionsType, RightColumnWidthSaved.IsStar, false);
                }
                // The state is stored only when both IsButtonVisible and IsStateSaved are true,
                // the same condition LoadOptions uses to apply it.
                if (IsButtonVisible && IsStateSaved)
                {
                    if (!string.IsNullOrEmpty(StateOptions))
                    {
                        optionsManager.SetOptionValue(StateOptions, State, false);
                    }
                }
            }
        }

        /// <summary>
        /// Holt die Positionsoptionen.
        /// </summary>
        public void LoadOptions()
        {
            // Starts from the default width and unit. A stored value replaces them only if it
            // reads successfully and its unit matches the default's unit.
            double left = LeftColumnWidthDefault.Value;
            GridUnitType leftType = LeftColumnWidthDefault.IsStar ? GridUnitType.Star : GridUnitType.Pixel;
            var oldleftType = leftType;

            if (!string.IsNullOrEmpty(LeftColumnOptions))
            {
                var leftVal = optionsManager.GetOptionValue<double>(LeftColumnOptions);
                if (leftVal.IsSuccess)
                {
                    left = leftVal.Value;
                    var leftIsStar = optionsManager.GetOptionValue<bool>(LeftColumnOptionsType);
                    // A stored width with no readable unit flag is treated as star.
                    leftType = leftIsStar.IsSuccess
                                   ? leftIsStar.Value ? GridUnitType.Star : GridUnitType.Pixel
                                   : GridUnitType.Star;
                    // A unit mismatch discards the stored width. For example, a default of 250 px
                    // and a stored 2 star give 250 px.
                    if (oldleftType == GridUnitType.Pixel && leftType == GridUnitType.Star ||
                        oldleftType == GridUnitType.Star && leftType == GridUnitType.Pixel)
                    {
                        // Columnwidth stimmt nicht => Standardwert nehmen
                        left = LeftColumnWidthDefault.Value;
                        leftType = oldleftType;
                    }
                }
            }

            double right = RightColumnWidthDefault.Value;
            GridUnitType rightType = RightColumnWidthDefault.IsStar ? GridUnitType.Star : GridUnitType.Pixel;
            var oldrightType = rightType;

            if (!string.IsNullOrEmpty(RightColumnOptions))
            {
                var rightVal = optionsManager.GetOptionValue<double>(RightColumnOptions);
                if (rightVal.IsSuccess)
                {
                    right = rightVal.Value;
                    var rightIsStar = optionsManager.GetOptionValue<bool>(RightColumnOptionsType);
                    rightType = rightIsStar.IsSuccess
                                    ? rightIsStar.Value ? GridUnitType.Star : GridUnitType.Pixel
                                    : GridUnitType.Star;
                    if (oldrightType == GridUnitType.Pixel && rightType == GridUnitType.Star ||
                        oldrightType == GridUnitType.Star && rightType == GridUnitType.Pixel)
                    {
                        // Columnwidth stimmt nicht => Standardwert nehmen
                        right = RightColumnWidthDefault.Value;
                        rightType = oldrightType;
                    }
                }
            }

            // Used when no key is set or reading fails.
            var state = SplitterState.UserDefined; // defaultwert
            if (!string.IsNullOrEmpty(StateOptions))
            {
                var stateScopeResult = optionsManager.GetOptionValue<SplitterState>(StateOptions);
                if (stateScopeResult.IsSuccess)
                {
                    state = stateScopeResult.Value;
                }
            }

            // The saved properties have no change callbacks, so these assignments alone do not
            // touch the columns.
            LeftColumnWidthSaved = new GridLength(left, leftType);
            RightColumnWidthSaved = new GridLength(right, rightType);

            // If either flag is off, the current State is kept and only the widths are applied.
            if (IsStateSaved && IsButtonVisible)
            {
                // If this changes State, the state callback already runs UpdateState once.
                State = state;
            }

            // Called explicitly because the state callback fires only on an actual change. When
            // the restored state equals the current one, the loaded widths would otherwise never
            // reach the columns.
            UpdateState();
        }

        #endregion

        #region Button High Level Functionality For Alteration of Content Width

        #region Up Button

        private void UpButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The flag is set even while the splitter is disabled, so the up button's own mouse-up
            // handler can still act on it.
            upperButtonPressed = true;
            if (IsSplitterEnabled)
            {
                HandleMouseButton(e);
            }
        }

        #endregion

        #region Lower Button

        private void DownButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // As with the up button, the flag is set regardless of IsSplitterEnabled.
            lowerButtonPressed = true;
            if (IsSplitterEnabled)
            {
                HandleMouseButton(e);
            }
        }

        #endregion

        #region Button Functionality

        /// <summary>
        /// Passes the press to the control's own left-button handling so it can also start a drag.
        /// It then hooks move and release handlers for this press and marks the event handled.
        /// </summary>
        private void HandleMouseButton(System.Windows.Input.MouseButtonEventArgs e)
        {
            OnMouseLeftButtonDown(e);
            MouseMove += SplitterButton_MouseMove;
            PreviewMouseUp += SplitterButton_PreviewMouseUp;
            e.Handled = true;
        }

        private void SplitterButton_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Movement with the button held turns the press into a drag, so the release no longer
            // counts as a click.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                upperButtonPressed = false;
                lowerButtonPressed = false;
            }
        }

        private void SplitterButton_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // With the flags cleared by a drag, this only saves. The handlers are removed so each
            // press subscribes them exactly once.
            HandleButtonClick();
            MouseMove -= SplitterButton_MouseMove;
            PreviewMouseUp -= SplitterButton_PreviewMouseUp;
        }

        /// <summary>
        /// Covers a click while the splitter is disabled, when HandleMouseButton was not used and
        /// no control-level release handler is hooked.
        /// </summary>
        private void UpButton_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HandleButtonClick();
        }

        private void DownButton_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HandleButtonClick();
        }

        private void HandleButtonClick()
        {
            // Each flag is cleared after its action, so a second call for the same release does
            // not change the state again.
            if (upperButtonPressed)
            {
                MaximizeContentMove();
                upperButtonPressed = false;
            }

            if (lowerButtonPressed)
            {
                MinimizeContentMove();
                lowerButtonPressed = false;
            }
            // Saves even when no flag was set, for example after a press that became a drag.
            SaveOptions();
        }
        #endregion 
        #endregion
    }
}
