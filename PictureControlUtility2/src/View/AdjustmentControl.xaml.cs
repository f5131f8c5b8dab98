/*
 * Hosts the picture-control adjustment sliders in a panel that can be docked or floated. The
 * control enables itself only while CurrentPicconID holds a selection. It refreshes the slider
 * text when SelectedPicconVersion changes, and it sets the reset and save buttons from the
 * PCUViewModel in DataContext. Slider changes are passed on as ValueChanged, and button clicks run
 * view-model commands after a CanExecute check.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PictureControlUtility2.View
{
  public partial class AdjustmentControl : FloatingWindow
  {
    // CurrentPicconIDプロパティ
    public static readonly DependencyProperty CurrentPicconIDProperty =
          DependencyProperty.Register("CurrentPicconID",
                typeof(int), typeof(AdjustmentControl),
                new PropertyMetadata(-1, OnCurrentPicconIDChanged));

    public AdjustmentControl()
    {
      InitializeComponent();

      // フローティング用プロパティ設定
      FloatingWindowMinWidth = 220;
      FloatingWindowMaxWidth = 512;
      FloatingWindowMinHeight = 300;
      FloatingWindowMaxHeight = Double.PositiveInfinity;
      FloatingWindowClosingHeight = 25;
      FloatingWindowExpandedHeight = 600;
      // The float and dock grids are the two parents the content can live in; the size limits
      // above apply while floating.
      FloatPanel = Adjust_FloatGrid;
      DockPanel = Adjust_DockGrid;

      this.PreviewKeyDown += AdjustmentControl_PreviewKeyDown;
      // Both buttons start disabled and are re-evaluated only by the version and modified change
      // callbacks.
      buttonReset.IsEnabled = false;
      buttonSave.IsEnabled = false;
    }

    private void AdjustmentControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      //// TABキーが押された時の処理
      if (e.Key == Key.Tab)
      {
        // Marking Tab handled in the tunnelling preview phase stops Tab from moving keyboard focus
        // out of or within this control.
        e.Handled = true;
      }
    }

    public int CurrentPicconID
    {
      get { return (int)(GetValue(CurrentPicconIDProperty)); }
      set { SetValue(CurrentPicconIDProperty, value); }
    }

    // CurrentPicconIDプロパティ変更時のイベント
    private static void OnCurrentPicconIDChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var content = obj as AdjustmentControl;
      // -1 is the registered default and means no selection; any other value enables the control,
      // and in WPF disabling a parent also disables its children.
      if ((int)e.NewValue == -1)
      {
        content.IsEnabled = false;
      }
      else
      {
        content.IsEnabled = true;
      }
    }

    //// SelectedPicconVersionプロパティ
    public static readonly DependencyProperty PicconVersionProperty =
        DependencyProperty.Register("SelectedPicconVersion",
            typeof(int), typeof(AdjustmentControl),
            new PropertyMetadata(-1, OnPicconVersionChanged));

    public int SelectedPicconVersion
    {
      get { return (int)(GetValue(PicconVersionProperty)); }
      set { SetValue(PicconVersionProperty, value); }
    }

    // SelectedPicconVersionプロパティ変更時のイベント
    // 選択しているPicConのメタデータに記載のバージョン番号が更新されたときに発生
    private static void OnPicconVersionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var content = obj as AdjustmentControl;
      var viewModel = content.DataContext as PCUViewModel;

      IEnumerable<View.CustomControl.AdjustSlider> AdjustSliders = null;
      // The sliders are searched in the tree that currently holds the content: the control itself
      // when docked, FloatWindow when floating, since searching the other tree would find no
      // sliders to refresh.
      if (content.IsFloating == false)
      {
        // AdjustmentControlがDockingPanel配置の場合
        AdjustSliders = PCUHelper.FindVisualChildren<View.CustomControl.AdjustSlider>(content);
      }
      else
      {
        // AdjustmentControlがFloatingWindow配置の場合
        AdjustSliders = PCUHelper.FindVisualChildren<View.CustomControl.AdjustSlider>(content.FloatWindow);
      }

      // 各スライダーについて現在のＰＩＣＯＮの変数で表示を更新する
      foreach (var slider in AdjustSliders)
      {
        // Each slider's DataContext must be an AdjustSliderValue, and this control's DataContext
        // must be a PCUViewModel.
        var value = (slider.DataContext as AdjustSliderValue).CurrentValue;
        // For version 2, a CurrentValue of 1.5 is shown as "1.50"; for any other version, ToString
        // gives "1.5".
        slider.textBox.Text = (viewModel.Properties.CurrentPicConVersion == 2) ? String.Format("{0:0.00}", value) : value.ToString();
      }

      // リセットボタン、セーブボタンの有効化
      content.buttonReset.IsEnabled = viewModel.Properties.PictureControlParameters.IsModified;
      // Both button states are read from the view model, not from the new version value in e.
      content.buttonSave.IsEnabled = viewModel.Properties.CanOverwriteCurrentPiccon;
    }

    // IsMofidiedプロパティ
    public static readonly DependencyProperty IsModifiedProperty =
        DependencyProperty.Register("IsModified",
            typeof(bool), typeof(AdjustmentControl),
            new PropertyMetadata(false, OnIsModifiedChanged));

    public bool IsModified
    {
      get { return (bool)(GetValue(IsModifiedProperty)); }
      set { SetValue(IsModifiedProperty, value); }
    }

    // IsMofidiedプロパティ変更時のイベント
    // メタデータの現在のデータと、アプリケーションが補正を加えた変数に差異が発生しているときに発生
    private static void OnIsModifiedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var content = obj as AdjustmentControl;
      var viewModel = content.DataContext as PCUViewModel;
      // リセットボタン、セーブボタンの有効化
      content.buttonReset.IsEnabled = viewModel.Properties.PictureControlParameters.IsModified;
      // The same button evaluation as at the end of OnPicconVersionChanged; e.NewValue is not
      // used.
      content.buttonSave.IsEnabled = viewModel.Properties.CanOverwriteCurrentPiccon;
    }

    // イベント 
    public event EventHandler ValueChanged;

    // リセットボタンがクリックされたときのイベント
    private void ResetButtonClick(object sender, RoutedEventArgs e)
    {
      var viewModel = DataContext as PCUViewModel;
      // CanExecute is checked first, so the click does nothing when the command is unavailable.
      if (viewModel.ResetAllParameters.CanExecute(null))
      {
        viewModel.ResetAllParameters.Execute(null);
      }
    }

    // パラメータ変更時のイベント
    private void AdjustmentParameterChanged(object sender, EventArgs e)
    {
      // イベントの送信
      if (ValueChanged != null)
      {
        // Raised once for every slider change; with no subscribers the null check makes this a
        // no-op.
        ValueChanged(this, EventArgs.Empty);
      }
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
    }

    private void AdjustmentControlRoot_Loaded(object sender, RoutedEventArgs e)
    {
      // カスタムスライダーに変更時イベントを追加
      foreach (var adjusteditem in PCUHelper.FindVisualChildren<View.CustomControl.AdjustSlider>(this))
      {
        // Runs on Loaded so the sliders are already in this control's visual tree; only this
        // control's tree is searched, not FloatWindow.
        adjusteditem.AdjustedSliderValueChanged += AdjustmentParameterChanged;
      }
    }

    // セーブボタンがクリックされたときのイベント
    private void buttonSave_Click(object sender, RoutedEventArgs e)
    {
      var viewModel = DataContext as PCUViewModel;
      // The same argument, true, is passed to both CanExecute and Execute.
      if (viewModel.Save.CanExecute(true))
      {
        viewModel.Save.Execute(true);
      }
    }

    // リセットボタンがクリックされたときのイベント
    private void buttonReset_Click(object sender, RoutedEventArgs e)
    {
      // Follows the same path as ResetButtonClick.
      var viewModel = DataContext as PCUViewModel;
      if (viewModel.ResetAllParameters.CanExecute(null))
      {
        viewModel.ResetAllParameters.Execute(null);
      }
    }
  }
}
