/*
 * Keeps a file list item's icons in step with its bound FileViewModel and turns taps into
 * selection changes or open requests. Once the binding context is a FileViewModel, the view
 * listens to its property changes: IsLocal redraws the action button, while IsSelecting and
 * IsSelected redraw the info icon. A tap toggles IsSelected while selecting and otherwise raises
 * Open. The action button plays a tap animation before calling VisualizeOrDownload.
 */
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Documents;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.Documents;
public partial class FileItemView
{
  public event EventHandler<FileViewModel>? SelectionChanged;
  public event EventHandler<FileViewModel>? Open;

  private FileViewModel _fileViewModel;

  public FileItemView()
  {
    InitializeComponent();
  }

  protected override void OnBindingContextChanged()
  {
    if (BindingContext is FileViewModel fileViewModel)
    {
      // Detach from the previous model so a reused view stops redrawing for a model it no longer
      // shows.
      if (_fileViewModel is not null)
      {
        _fileViewModel.PropertyChanged -= FileViewModelOnPropertyChanged;
      }

      _fileViewModel = fileViewModel;
      _fileViewModel.PropertyChanged += FileViewModelOnPropertyChanged;

      // Draw both icons now, because the handler only reacts to later property changes.
      SetActionIcon();
      SetInfoIcon();
    }

    base.OnBindingContextChanged();
  }

  private void FileViewModelOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
  {
    switch (e.PropertyName)
    {
      case nameof(FileViewModel.IsLocal):
        SetActionIcon();
        break;

      case nameof(FileViewModel.IsSelected) or nameof(FileViewModel.IsSelecting):
        SetInfoIcon();
        break;
    }
  }

  private void SetActionIcon()
  {
    if (_fileViewModel.IsLocal)
    {
      ActionButton.BackgroundColor = Theme.Primary;
      ActionButton.ButtonColor     = Colors.White;
      ActionButton.Icon            = AwesomeCharV6.FolderOpen;
    }
    else
    {
      ActionButton.BackgroundColor = Colors.White;
      ActionButton.ButtonColor     = Theme.Primary;
      ActionButton.Icon            = AwesomeCharV6.CloudDownload;
    }
  }

  private void SetInfoIcon()
  {
    // Outside selection mode the icon shows the file type; in selection mode it shows a checked or
    // empty circle.
    if (_fileViewModel.IsSelecting == false)
    {
      try
      {
        AwesomeLabelV6.Icon = Dictionaries.FileIcons[_fileViewModel.File.FileType];
      }
      catch (KeyNotFoundException _)
      {
        AwesomeLabelV6.Icon = Dictionaries.FileIcons[FileType.Unknow];
      }
    }
    else
    {
      AwesomeLabelV6.Icon = _fileViewModel.IsSelected ? AwesomeCharV6.CheckCircle : AwesomeCharV6.Circle;
    }
  }

  private async void DownloadButton_OnClicked(object sender, EventArgs e)
  {
    await AnimationHelper.TapButtonAnimation(sender);
    await _fileViewModel.VisualizeOrDownload();
  }

  private void Select_OnTapped(object sender, EventArgs e)
  {
    ChangeSelection();
  }

  private void ChangeSelection()
  {
    // Toggle first, so SelectionChanged listeners read the new IsSelected value.
    _fileViewModel.IsSelected = !_fileViewModel.IsSelected;
    SelectionChanged?.Invoke(this, _fileViewModel);
  }

  private void TapItem_OnTapped(object? sender, EventArgs e)
  {
    if (_fileViewModel.IsSelecting)
    {
      ChangeSelection();
    }
    else
    {
      Open?.Invoke(this, _fileViewModel);
    }
  }
}
