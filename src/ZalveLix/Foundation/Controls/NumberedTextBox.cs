/*
 * A templated control that shows a vertical stack of NumberedLineControl rows as one multi-line
 * editor. Rows are created only when the template supplies a StackPanel named PART_ContentPanel.
 * _lineControls mirrors that panel's children index for index, so each insert or removal touches
 * both at the same index and is followed by renumbering and a LineChanged event. Row events drive
 * the editing: Enter adds an empty row below, Backspace in an empty row merges it into the row
 * above, Delete at the end pulls the next row up, the arrows move between rows while keeping the
 * caret column, and pasted text is split across rows. RemoveLine never removes the last remaining
 * row, and RemoveAll adds a fresh empty row afterwards.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ZalveLix.Foundation.Controls;

/// <summary>
///     带行号的文本框, 按行平铺显示 , 支持自动换行和滚动
/// </summary>
public class NumberedTextBox : Control
{
    /// <summary>
    /// When true, pasted lines that are empty or whitespace-only are dropped. The default is false.
    /// </summary>
    public static readonly DependencyProperty FilterEmptyLinesProperty =
        DependencyProperty.Register("FilterEmptyLines", typeof(bool), typeof(NumberedTextBox),
            new PropertyMetadata(false));

    /// <summary>
    /// Parallel to _contentPanel.Children, with the same order and indices.
    /// </summary>
    private readonly List<NumberedLineControl> _lineControls = [];
    private ScrollViewer _scrollViewer;
    private StackPanel _contentPanel;

    /// <summary>
    /// AddNewLine forces every row to this height.
    /// </summary>
    private const double LINE_HEIGHT = 45.0; // 每行固定高度

    public NumberedTextBox()
    {
        _lineControls = [];
        Focusable = true;
        // Once loaded, focus goes to the first row.
        Loaded += OnLoaded;
    }

    public bool FilterEmptyLines
    {
        get => (bool)GetValue(FilterEmptyLinesProperty);
        set => SetValue(FilterEmptyLinesProperty, value);
    }

    public event EventHandler<NumberedTextBoxLineChangedArgs> LineChanged;
    public event EventHandler<NumberedTextBoxTextChangedArgs> TextBoxTextChanged; // 文本变化事件

    static NumberedTextBox()
    {
        // Points the default style lookup at this type, so the theme style for NumberedTextBox
        // supplies the template with the named parts.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(NumberedTextBox),
            new FrameworkPropertyMetadata(typeof(NumberedTextBox)));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
        _contentPanel = GetTemplateChild("PART_ContentPanel") as StackPanel;

        // Rows are added to the panel, so they can only be created after the template part is
        // found; without PART_ContentPanel there are no rows at all.
        if (_contentPanel != null) InitializeLines();
    }


    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // 确保焦点设置
        if (_lineControls.Count > 0) _lineControls[0].FocusTextBox();
    }

    /// <summary>
    ///     初始化行
    /// </summary>
    private void InitializeLines()
    {
        if (_contentPanel == null) return;

        // The editor starts with one empty row.
        AddNewLine("");
    }

    /// <summary>
    ///     添加新行
    /// </summary>
    private NumberedLineControl AddNewLine(string content, int insertIndex = -1)
    {
        var lineControl = new NumberedLineControl();

        // 强制设置行高度
        lineControl.Height = LINE_HEIGHT;
        lineControl.SetContent(content);

        lineControl.EnterPressed += OnLineEnterPressed;
        lineControl.BackspaceAtStart += OnLineBackspaceAtStart;
        lineControl.DeleteAtEnd += OnLineDeleteAtEnd;
        lineControl.UpArrowAtStart += OnLineUpArrow;
        lineControl.DownArrowAtEnd += OnLineDownArrow;
        lineControl.GotFocus += OnLineGotFocus;
        lineControl.TextBoxTextChanged += LineControl_TextBoxTextChanged;
        lineControl.PasteRequested += OnLinePasteRequested;

        // An index of -1, or any index at or past Count, appends. Example: with 3 rows, Enter on
        // index 2 passes 3 and takes the Add branch.
        if (insertIndex >= 0 && insertIndex < _lineControls.Count)
        {
            _lineControls.Insert(insertIndex, lineControl);
            _contentPanel?.Children.Insert(insertIndex, lineControl);
        }
        else
        {
            _lineControls.Add(lineControl);
            _contentPanel?.Children.Add(lineControl);
        }

        // Renumbering after each insert keeps the labels at 1..n and raises LineChanged with the
        // new count.
        UpdateLineNumbers();

        return lineControl;
    }

    /// <summary>
    /// 文本框文本变化事件
    /// </summary>
    private void LineControl_TextBoxTextChanged(object sender, NumberedTextBoxTextChangedArgs e)
    {
        // Re-raised with the row as the sender, not this control.
        TextBoxTextChanged?.Invoke(sender, e);
    }

    /// <summary>
    ///     删除行
    /// </summary>
    private void RemoveLine(int index)
    {
        // The Count > 1 guard keeps at least one row in place.
        if (index >= 0 && index < _lineControls.Count && _lineControls.Count > 1)
        {
            _contentPanel?.Children.RemoveAt(index);
            _lineControls.RemoveAt(index);

            // 更新序号
            UpdateLineNumbers();
        }
    }

    public void RemoveAll()
    {
        if (_lineControls.Count > 0)
        {
            // Walks backwards so the remaining indices stay valid while removing from both
            // collections.
            for (var index = _lineControls.Count - 1; index >= 0; index--)
            {
                _contentPanel?.Children.RemoveAt(index);
                _lineControls.RemoveAt(index);
            }

            UpdateLineNumbers();
            // UpdateLineNumbers first raises LineChanged with 0, then AddNewLine raises it again
            // with 1, so the editor is never left without a row.
            AddNewLine("");
        }
    }

    /// <summary>
    ///     更新行号
    /// </summary>
    private void UpdateLineNumbers()
    {
        // Labels are 1-based.
        for (var i = 0; i < _lineControls.Count; i++) _lineControls[i].SetLineNumber(i + 1);

        LineChanged?.Invoke(this,
            new NumberedTextBoxLineChangedArgs(_lineControls.Count));
    }

    /// <summary>
    ///     回车键按下
    /// </summary>
    private void OnLineEnterPressed(object sender, EventArgs e)
    {
        if (sender is NumberedLineControl lineControl)
        {
            var index = _lineControls.IndexOf(lineControl);
            // The new row is empty, and text after the caret stays on the current row. Focus moves
            // to the new row because each row's text box focuses itself when it is loaded.
            if (index >= 0) AddNewLine("", index + 1);
        }
    }

    /// <summary>
    ///     退格键按下（在开头）
    /// </summary>
    private void OnLineBackspaceAtStart(object sender, EventArgs e)
    {
        if (sender is NumberedLineControl lineControl)
        {
            var index = _lineControls.IndexOf(lineControl);
            // The first row (index 0) is never merged. The row raises this event only when it is
            // empty, so the appended text is normally "".
            if (index > 0)
            {
                // 合并当前行文本到上一行
                var currentText = lineControl.GetText();
                var previousLine = _lineControls[index - 1];
                var previousText = previousLine.GetText();
                // 记录合并后的光标位置
                var cursorPositionAfterMerge = previousText.Length;

                // 合并文本
                previousLine.AppendText(currentText);
                // 删除当前行
                RemoveLine(index);
                // 将焦点设置到合并后的行
                previousLine.FocusTextBox();

                // 设置光标到合并后的原始位置
                previousLine.SetCursorPosition(cursorPositionAfterMerge);
            }
        }
    }

    /// <summary>
    ///     删除键按下（在末尾）
    /// </summary>
    private void OnLineDeleteAtEnd(object sender, EventArgs e)
    {
        if (sender is NumberedLineControl lineControl)
        {
            var index = _lineControls.IndexOf(lineControl);
            // Nothing happens on the last row. Example: "ab" with the caret at 2 and a next row
            // "cd" gives "ab" + "cd" = "abcd", with the caret back at 2.
            if (index < _lineControls.Count - 1)
            {
                // 合并下一行文本到当前行
                var nextLine = _lineControls[index + 1];
                var nextText = nextLine.GetText();

                // 光标保持在当前位置不变，不设置焦点
                var cursorPos = lineControl.GetCursorPosition();

                // 合并文本并删除下一行
                lineControl.AppendText(nextText);
                RemoveLine(index + 1);
                lineControl.SetCursorPosition(cursorPos);
            }
        }
    }

    /// <summary>
    ///     上箭头按下（在开头）
    /// </summary>
    private void OnLineUpArrow(object sender, EventArgs e)
    {
        if (sender is NumberedLineControl lineControl)
        {
            var index = _lineControls.IndexOf(lineControl);
            if (index > 0)
            {
                // Keeps the caret column, clamped to the target row. Example: a caret at 8 moving
                // to a row "abc" lands at 3.
                var cursorPos = lineControl.GetCursorPosition();
                _lineControls[index - 1].FocusTextBox();
                _lineControls[index - 1]
                    .SetCursorPosition(Math.Min(cursorPos, _lineControls[index - 1].GetText().Length));
            }
        }
    }

    /// <summary>
    ///     下箭头按下（在末尾）
    /// </summary>
    private void OnLineDownArrow(object sender, EventArgs e)
    {
        if (sender is NumberedLineControl lineControl)
        {
            var index = _lineControls.IndexOf(lineControl);
            if (index < _lineControls.Count - 1)
            {
                // The same column rule as OnLineUpArrow, applied to the row below.
                var cursorPos = lineControl.GetCursorPosition();
                _lineControls[index + 1].FocusTextBox();
                _lineControls[index + 1]
                    .SetCursorPosition(Math.Min(cursorPos, _lineControls[index + 1].GetText().Length));
            }
        }
    }

    /// <summary>
    ///     获得焦点时处理
    /// </summary>
    private void OnLineGotFocus(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    ///     处理粘贴事件
    /// </summary>
    private void OnLinePasteRequested(object sender, PasteEventArgs e)
    {
        if (!(sender is NumberedLineControl lineControl))
            return;

        var currentIndex = _lineControls.IndexOf(lineControl);
        if (currentIndex < 0)
            return;

        var pasteText = e.PasteText;
        if (string.IsNullOrEmpty(pasteText))
            return;

        // 按行分割粘贴文本
        var lines = pasteText.Split(["\r\n", "\r", "\n"], StringSplitOptions.None);

        // 如果设置了过滤空行，则过滤掉空行
        if (FilterEmptyLines)
        {
            // Whitespace-only lines are removed as well. If nothing remains, the paste does
            // nothing at all.
            lines = lines.Where(line => !string.IsNullOrWhiteSpace(line)).ToArray();
            // 如果过滤后没有内容，则直接返回
            if (lines.Length == 0)
            {
                return;
            }
        }

        // 获取当前光标位置和文本
        var cursorPos = lineControl.GetCursorPosition();
        var currentText = lineControl.GetText();

        // 分割当前行为光标前和光标后两部分
        var beforeCursor = currentText.Substring(0, cursorPos);
        var afterCursor = currentText.Substring(cursorPos);

        // Example: row "abef" with the caret at 2 and a paste of "cd" gives "abcdef", with the
        // caret at 4.
        if (lines.Length == 1)
        {
            // 单行粘贴：直接插入到光标位置
            var newText = beforeCursor + lines[0] + afterCursor;
            lineControl.SetContent(newText);
            lineControl.SetCursorPosition(beforeCursor.Length + lines[0].Length);
        }
        else
        {
            // 多行粘贴：替换当前行并创建新行
            var firstLine = beforeCursor + lines[0];
            lineControl.SetContent(firstLine);

            // 记录第一行中原始内容结束的位置
            var cursorPosInMergedLine = beforeCursor.Length + lines[0].Length;

            // 创建新行进行后续行的插入
            for (var i = 1; i < lines.Length; i++)
                AddNewLine(i == lines.Length - 1 ? lines[i] + afterCursor : lines[i], currentIndex + i);

            // 将焦点返回到当前行，并设置光标位置到原始内容的末尾
            lineControl.FocusTextBox();
            lineControl.SetCursorPosition(cursorPosInMergedLine);
        }
    }

    /// <summary>
    ///     获取所有行的文本内容
    /// </summary>
    /// <returns>包含每一行文本的列表</returns>
    public List<string> GetTextList()
    {
        // Blank and whitespace-only rows are left out, so the count can be smaller than the row
        // count reported by LineChanged.
        return _lineControls.Where(x => !string.IsNullOrWhiteSpace(x.GetText())).Select(x => x.GetText()).ToList();
    }
}

public class PasteEventArgs(string pasteText) : EventArgs
{
    public string PasteText { get; } = pasteText;
}
