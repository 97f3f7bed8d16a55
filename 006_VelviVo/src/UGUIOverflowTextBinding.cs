/*
 * Shows long text across several Text labels by splitting it at line breaks into parts of at most
 * maxTextLen characters. ApplyNewValue groups the lines into parts. SetText writes each part into
 * the label at that index, or clones a new label placed after the earlier ones. HideUnusedText
 * deactivates the labels beyond the parts in use. _labels holds the original label first and every
 * clone after it.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine.UI;

public class UGUIOverflowTextBinding : TextBinding
{
    private readonly List<Text> _labels = new List<Text>();

    /// <summary>
    /// The per-label character limit, counting the newline kept at the end of each line.
    /// </summary>
    private const int maxTextLen = 16000;

    public Text label;
    private string _lastText;

    public override void Awake()
    {
        base.Awake();
        _labels.Add(label);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        if (label == null)
        {
            label = GetComponent<Text>();
        }
    }

    protected override void ApplyNewValue(string newValue)
    {
        // The same text as last time is skipped, so repeated updates don't rebuild the labels.
        if (_lastText == newValue)
        {
            return;
        }
        _lastText = newValue;
        if (string.IsNullOrEmpty(newValue))
        {
            label.text = string.Empty;
            HideUnusedText(1);
            return;
        }
        var defaultLines = newValue.Split('\n');
        var splitText = string.Empty;
        var currLen = 0;

        // Every line except the last keeps its newline, so part lengths include it and the joined
        // parts match the input.
        for (var ai = 0; ai < defaultLines.Length - 1; ++ai)
        {
            defaultLines[ai] = defaultLines[ai] + "\n";
        }

        var PartIndex = 0;
        foreach (var item in defaultLines)
        {
            currLen += item.Length;
            if (item.Length > maxTextLen)
            {
                // A single line over the limit cannot be placed, so the method stops. Parts
                // already set in this call stay, and nothing is hidden.
                return;
            }
            if (currLen > maxTextLen)
            {
                // For example, lines of 10000 and 7000 characters add up to 17000. The first
                // becomes part 0 with its trailing newline removed, and the second starts part 1.
                if (splitText.EndsWith("\n"))
                {
                    splitText = splitText.Substring(0, splitText.Length - 1);
                }
                SetText(PartIndex, splitText);
                PartIndex++;
                currLen = item.Length;
                splitText = item;
            }
            else
            {
                splitText += item;
            }
        }
        SetText(PartIndex, splitText);
        HideUnusedText(PartIndex + 1);
    }

    private void SetText(int index, string text)
    {
        if (index < _labels.Count)
        {
            _labels[index].text = text;
            _labels[index].gameObject.SetActive(true);
        }
        else if (index == _labels.Count)
        {
            var newlabel = GetNewLabel();
            // Clones sit right after the original in sibling order. With the original at 3, part 1
            // goes to 4 and part 2 goes to 5.
            var siblingIndex = label.transform.GetSiblingIndex() + _labels.Count;
            newlabel.name = $"{label.name}_{siblingIndex}";
            newlabel.text = text;
            newlabel.transform.SetSiblingIndex(siblingIndex);
            _labels.Add(newlabel);
        }
    }

    private Text GetNewLabel()
    {
        Text newLabel = null;
        // The first clone copies the original label and removes its TextBinding. Later clones copy
        // that first clone, which has no binding.
        if (_labels.Count == 1)
        {
            newLabel = UnityEngine.Object.Instantiate(_labels[0], transform.parent);
            var textBinding = newLabel.GetComponent<TextBinding>();
            UnityEngine.Object.Destroy(textBinding);
        }
        else
        {
            newLabel = UnityEngine.Object.Instantiate(_labels[1], transform.parent);
        }

        return newLabel;
    }

    private void HideUnusedText(int maxLen)
    {
        for (var ai = maxLen; ai < _labels.Count; ++ai)
        {
            _labels[ai].gameObject.SetActive(false);
        }
    }
}
