/*
 * A single editable row made of a 40-pixel number column and a borderless text box, separated from
 * the next row by a bottom border. Key presses that reach a boundary of the text are caught before
 * the text box handles them and are re-raised as events: Enter always, Backspace only in an empty
 * box, Delete at the end, Up on the first visual line and Down on the last. Pasted string data is
 * cancelled and passed on through PasteRequested. The public methods let the owner read, replace,
 * append and truncate the text and place the caret, which is how rows are merged and split.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZalveLix.Foundation.Extensions;
using Grid = System.Windows.Controls.Grid;
using TextBlock = System.Windows.Controls.TextBlock;
using TextBox = System.Windows.Controls.TextBox;
using Thickness = System.Windows.Thickness;
using UserControl = System.Windows.Controls.UserControl;

namespace ZalveLix.Foundation.Controls;

public class NumberedLineControl : UserControl
{
    /// <summary>
    /// Shows the row's label and is written only by SetLineNumber.
    /// </summary>
    private TextBlock _numberTextBlock;
    private TextBox _contentTextBox;

    public NumberedLineControl()
    {
        InitializeComponent();
    }

    public event EventHandler
        EnterPressed; // 新增：回车事件

    public event EventHandler
        BackspaceAtStart; // 新增：开头退格事件

    public event EventHandler
        DeleteAtEnd; // 新增：末尾删除事件

    public event EventHandler
        UpArrowAtStart; // 新增：开头上箭头事件

    public event EventHandler
        DownArrowAtEnd; // 新增：末尾下箭头事件

    public event EventHandler<NumberedTextBoxTextChangedArgs> TextBoxTextChanged; // 文本变化事件

    public event EventHandler<PasteEventArgs>
        PasteRequested; // 新增：粘贴事件

    /// <summary>
    /// The whole visual tree is built in code, and both fields are assigned here from the
    /// constructor, before any handler or public method can run.
    /// </summary>
    private void InitializeComponent()
    {
        // 创建主容器
        var border = new Border
        {
            BorderBrush = "#E3E3EA".Brush(), // 设置描边颜色
            BorderThickness = new Thickness(0, 0, 0, 2) // 设置底部描边
        };

        // 创建网格布局
        var mainGrid = new Grid();
        mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
        mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        // 创建行号文本块
        _numberTextBlock = new TextBlock
        {
            FontSize = 14,
            Foreground = "#333333".Brush(),
            FontWeight = FontWeights.Regular,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Right
        };

        // 创建内容文本框
        _contentTextBox = new TextBox
        {
            FontSize = 14,
            Foreground = "#333333".Brush(),
            BorderThickness = new Thickness(0),
            Background = Brushes.Transparent,
            VerticalAlignment = VerticalAlignment.Center,
            Padding = new Thickness(0)
        };
        _contentTextBox.Style = _contentTextBox.StyleResource("VTextBoxStyle");

        // 设置水印文本
        UI.SetWatermarkText(_contentTextBox, "请输入要粘贴的内容"); // 设置占位符文本

        // 添加焦点事件处理 - 当控件加载完成时自动获得焦点
        _contentTextBox.Loaded += (s, e) =>
        {
            _contentTextBox.Focus();
        };

        // 设置布局
        Grid.SetColumn(_numberTextBlock, 0);
        mainGrid.Children.Add(_numberTextBlock);

        Grid.SetColumn(_contentTextBox, 1);
        mainGrid.Children.Add(_contentTextBox);

        border.Child = mainGrid;
        Content = border;

        // 绑定键盘事件
        _contentTextBox.PreviewKeyDown += OnTextBoxKeyDown;

        // 绑定文本变化事件
        _contentTextBox.TextChanged += (_, _) =>
        {
            TextBoxTextChanged?.Invoke(this, new NumberedTextBoxTextChangedArgs(_contentTextBox));
        };

        // 绑定粘贴事件处理，用于多行处理
        DataObject.AddPastingHandler(_contentTextBox, OnTextBoxPaste);
    }

    /// <summary>
    ///     文本框粘贴事件处理
    /// </summary>
    private void OnTextBoxPaste(object sender, DataObjectPastingEventArgs e)
    {
        // Only string data is intercepted. Cancelling the command stops the text box from
        // inserting the text itself, so the PasteRequested subscriber is the only one that inserts
        // it. Other formats go through the default paste.
        if (e.DataObject.GetDataPresent(typeof(string)))
        {
            var pasteText = (string)e.DataObject.GetData(typeof(string));
            // 取消默认粘贴行为，由父控件处理
            e.CancelCommand();
            // 触发粘贴事件
            PasteRequested?.Invoke(this, new PasteEventArgs(pasteText));
        }
    }

    /// <summary>
    ///     处理文本框键盘事件
    /// </summary>
    private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
    {
        if (_contentTextBox == null)
            return;

        // Because this is hooked to PreviewKeyDown, setting Handled stops the text box's own
        // handling of the key, such as moving the caret or deleting a character.
        switch (e.Key)
        {
            case Key.Enter:
                // 处理回车键
                EnterPressed?.Invoke(this, EventArgs.Empty);
                // Enter is always consumed, so the box itself never acts on it; what happens next
                // is left to the EnterPressed subscriber.
                e.Handled = true;
                break;

            // A Backspace in a non-empty box is left to the text box, even with the caret at 0, so
            // with "ab" and the caret at 0 nothing happens and no event is raised.
            case Key.Back:
                // 当光标在正文开头且正文已空时，直接删除本行
                if (_contentTextBox.CaretIndex == 0 && _contentTextBox.Text.Length == 0)
                {
                    BackspaceAtStart?.Invoke(this, EventArgs.Empty);
                    e.Handled = true;
                }

                break;

            // An empty box also qualifies, since then both the caret and the length are 0.
            case Key.Delete:
                // 处理删除键 - 只有在光标在末尾才触发事件
                if (_contentTextBox.CaretIndex == _contentTextBox.Text.Length)
                {
                    DeleteAtEnd?.Invoke(this, EventArgs.Empty);
                    e.Handled = true;
                }

                break;

            case Key.Up:
                // 处理上箭头键 - 需要检查光标是否在第一行
                var caretIndex = _contentTextBox.CaretIndex;

                // 获取第一行的结束位置
                var firstLineStart = _contentTextBox.GetCharacterIndexFromLineIndex(0);
                // GetLineLength works on visual (wrapped) lines. Example: if the text wraps and
                // the first visual line holds 9 characters, a caret at 5 gives 5 <= 9 and raises
                // the event. On a single visual line every caret position qualifies.
                var firstLineLength = _contentTextBox.GetLineLength(0);
                var firstLineEnd = firstLineStart + firstLineLength;

                // 如果光标在第一行的范围内，则视为在开头
                if (caretIndex <= firstLineEnd)
                {
                    UpArrowAtStart?.Invoke(this, EventArgs.Empty);
                    e.Handled = true;
                }

                break;

            case Key.Down:
                // 处理下箭头键 - 需要检查光标是否在最后一行
                var caretIndex2 = _contentTextBox.CaretIndex;

                // 获取最后一行的起始位置
                var lastLineIndex = _contentTextBox.LineCount - 1;
                // With one visual line lastLineStart is 0, so any caret position raises
                // DownArrowAtEnd.
                var lastLineStart = _contentTextBox.GetCharacterIndexFromLineIndex(lastLineIndex);

                // 如果光标在最后一行的范围内，则视为在末尾
                if (caretIndex2 >= lastLineStart)
                {
                    DownArrowAtEnd?.Invoke(this, EventArgs.Empty);
                    e.Handled = true;
                }

                break;
        }
    }

    public void SetLineNumber(int number)
    {
        // The number is followed by the "、" enumeration mark, so 3 shows as "3、".
        if (_numberTextBlock != null) _numberTextBlock.Text = $"{number}、";
    }

    public void SetContent(string content)
    {
        // null is stored as an empty string.
        if (_contentTextBox != null) _contentTextBox.Text = content ?? "";
    }

    public string GetText()
    {
        return _contentTextBox?.Text ?? "";
    }

    public void AppendText(string text)
    {
        // The caret is not restored here; owners call SetCursorPosition afterwards.
        if (_contentTextBox != null) _contentTextBox.Text += text;
    }

    // 添加公共方法
    public void FocusTextBox()
    {
        _contentTextBox?.Focus();
    }

    // 新增设置光标位置方法
    public void SetCursorPosition(int position)
    {
        // Clamps to the range 0..length. With text "abc", 7 becomes 3 and -2 becomes 0.
        if (_contentTextBox != null)
            _contentTextBox.CaretIndex = Math.Max(0, Math.Min(position, _contentTextBox.Text.Length));
    }

    /// <summary>
    ///     设置光标到行首
    /// </summary>
    public void SetCursorToStart()
    {
        if (_contentTextBox != null) _contentTextBox.CaretIndex = 0;
    }

    /// <summary>
    ///     设置光标到行末
    /// </summary>
    public void SetCursorToEnd()
    {
        if (_contentTextBox != null) _contentTextBox.CaretIndex = _contentTextBox.Text.Length;
    }

    /// <summary>
    ///     获取光标当前位置
    /// </summary>
    /// <returns>光标位置</returns>
    public int GetCursorPosition()
    {
        // Returns 0 when there is no text box.
        return _contentTextBox?.CaretIndex ?? 0;
    }

    /// <summary>
    ///     获取光标后的文本内容
    /// </summary>
    /// <returns>光标后的文本</returns>
    public string GetTextAfterCursor()
    {
        var pos = _contentTextBox?.CaretIndex ?? 0;
        // With no text box the lifted comparison is false and "" is returned. With "hello" and the
        // caret at 2 the result is "llo"; with the caret at 5 it is "".
        if (pos < _contentTextBox?.Text.Length)
            return _contentTextBox.Text.Substring(pos);
        return "";
    }

    /// <summary>
    ///     将当前行内容截短到光标位置
    /// </summary>
    public void TruncateAtCursor()
    {
        var pos = _contentTextBox?.CaretIndex ?? 0;
        // With "hello" and the caret at 2 the text becomes "he". A caret at the end leaves the
        // text unchanged.
        if (_contentTextBox != null && pos < _contentTextBox.Text.Length)
        {
            _contentTextBox.Text = _contentTextBox.Text.Substring(0, pos);
        }
    }
}
