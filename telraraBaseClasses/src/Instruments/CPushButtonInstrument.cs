using System;

using System.Windows;
using System.Windows.Controls;

namespace telrara.Instruments
{
  /// <summary>
  /// Класс инструмента, работающего через управление кнопками
  /// </summary>
  public abstract class CPushButtonInstrument : telrara.Instruments.CInstrument
  {
    /// <summary>
    /// Связанная кнопка
    /// </summary>
    protected Button    _linkedButton;

    /// <summary>
    /// Связанный пункт меню
    /// </summary>
    private MenuItem    _linkedMenuItem;


    /// <summary>
    /// Связывание инструмента с указанным элементом управления
    /// </summary>
    /// <param name="control"></param>
    public override void linkWithControl(object control)
    {
      // The base class is linked first, before this class attaches its own handlers.
      base.linkWithControl(control);

      // отслеживаем, был ли передан нам объект Button
      if (control is Button)
      {
        _linkedButton = control as Button;

        if (_linkedButton != null)
        {
          _linkedButton.Click += _linkedButtonClick;

          // устанавливаем подсказку для кнопки
          string  msg = telrara.Buses.LocalizerBus.getL(_toolTipText);

          // The hotkey is added after the localized tooltip text. For example, "Zoom" with hotkey
          // "Ctrl+Z" shows as "Zoom (Ctrl+Z)".
          if (!string.IsNullOrWhiteSpace(_hotKeyToolTip))
          {
            msg += " (" + _hotKeyToolTip + ")";
          }

          _linkedButton.ToolTip = msg;

          // A Button is fully handled here, so the MenuItem branch below never runs for it.
          return;
        }
      }

      // отслеживаем, был ли передан нам объект MenuItem
      if (control is MenuItem)
      {
        _linkedMenuItem = control as MenuItem;

        if (_linkedMenuItem != null)
        {
          _linkedMenuItem.Click += _linkedMenuItemClick;

          if (!string.IsNullOrWhiteSpace(_hotKeyToolTip))
          { 
            // Menu items show the hotkey as gesture text instead of a tooltip. InputGestureText
            // only displays the text and does not bind the key.
            _linkedMenuItem.InputGestureText = _hotKeyToolTip;
          }
        }

        return;
      }
    }


    /// <summary>
    /// Обработчик события нажатия на пункт меню
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void _linkedMenuItemClick(object sender, RoutedEventArgs e)
    {
      select();
    }


    /// <summary>
    /// Обработчик нажатия на кнопку
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void _linkedButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
      select();
    }


    /// <summary>
    /// Установка доступности кнопки
    /// </summary>
    /// <param name="isEnabled"></param>
    public override void setEnabled(bool isEnabled)
    {
      if (_linkedButton != null)
      {
        // The call is re-run on the button's UI thread and waits until it finishes. That re-run
        // also updates the menu item, so this call returns without touching it.
        if (!_linkedButton.Dispatcher.CheckAccess())
        {
          _linkedButton.Dispatcher.Invoke(new Action<bool>(setEnabled), isEnabled);
          return;
        }
      }

      if (_linkedButton != null)
      {
        _linkedButton.IsEnabled = isEnabled;
      }

      if (_linkedMenuItem != null)
      {
        // This is reached only when there is no button or the caller is already on the button's
        // thread.
        if (!_linkedMenuItem.Dispatcher.CheckAccess())
        {
          _linkedMenuItem.Dispatcher.Invoke(new Action<bool>(setEnabled), isEnabled);
          return;
        }
      }

      if (_linkedMenuItem != null)
      {
        _linkedMenuItem.IsEnabled = isEnabled;
      }


    }


    /// <summary>
    /// Обновить состояние кнопки
    /// </summary>
    public virtual void UpdateState()
    {
    }


  }

}
