namespace DradaVia.ED.Gov
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// An entry mask of the data dictionary: 9 a digit, # a digit, space or sign, A a letter, N a letter or digit,
    /// X any character, \ makes the next character a literal; any other character is a literal.
    /// </summary>
    public class DradaViaMask
    {
        private const string Placeholders = "9#ANX";
        private const string MicrosoftSpecials = "09#L?&CAa.,:/$<>|\\";
        private readonly List<KeyValuePair<bool, char>> positions = new List<KeyValuePair<bool, char>>();
        private char prompt = '_';

        /// <summary>
        /// Gets the mask as it was set.
        /// </summary>
        public string Mask { get; private set; } = string.Empty;

        /// <summary>
        /// Sets the character shown in the positions not entered yet.
        /// </summary>
        /// <param name="promptChar">The prompt character.</param>
        public void SetPrompt(char promptChar)
        {
            this.prompt = promptChar;
        }

        /// <summary>
        /// Sets the mask.
        /// </summary>
        /// <param name="mask">The mask; empty for free entry.</param>
        public void SetMask(string mask)
        {
            this.Mask = mask ?? string.Empty;
            this.positions.Clear();

            for (int i = 0; i < this.Mask.Length; i++)
            {
                if (this.Mask[i] == '\\' && i + 1 < this.Mask.Length)
                {
                    this.positions.Add(new KeyValuePair<bool, char>(false, this.Mask[++i]));
                }
                else
                {
                    this.positions.Add(new KeyValuePair<bool, char>(Placeholders.IndexOf(this.Mask[i]) > -1, this.Mask[i]));
                }
            }
        }

        /// <summary>
        /// Converts the mask to the mask language of the MaskedTextBox.
        /// </summary>
        /// <returns>The equivalent MaskedTextBox mask.</returns>
        public string ConvertToMicrosoft()
        {
            StringBuilder sb = new StringBuilder();

            foreach (var position in this.positions)
            {
                if (position.Key)
                {
                    sb.Append("0#LA&"[Placeholders.IndexOf(position.Value)]);
                }
                else
                {
                    if (MicrosoftSpecials.IndexOf(position.Value) > -1)
                    {
                        sb.Append('\\');
                    }

                    sb.Append(position.Value);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Determines whether a typed character may go into the text at a position.
        /// </summary>
        /// <param name="c">The character; backspace and delete are tested for something to remove.</param>
        /// <param name="position">The position of the caret.</param>
        /// <returns>True if the mask accepts the character.</returns>
        public bool IsValid(char c, int position)
        {
            if (this.positions.Count == 0)
            {
                return true;
            }

            if (c == '\b')
            {
                return this.positions.FindIndex(0, System.Math.Min(System.Math.Max(position, 0), this.positions.Count), p => p.Key) > -1;
            }

            for (int i = System.Math.Max(position, 0); i < this.positions.Count; i++)
            {
                var p = this.positions[i];

                if (!p.Key)
                {
                    if (p.Value == c && c != '\x7F')
                    {
                        return true;
                    }

                    continue;
                }

                if (c == '\x7F' || c == this.prompt)
                {
                    return true;
                }

                switch (p.Value)
                {
                    case '9':
                        return char.IsDigit(c);
                    case '#':
                        return char.IsDigit(c) || c == ' ' || c == '+' || c == '-';
                    case 'A':
                        return char.IsLetter(c);
                    case 'N':
                        return char.IsLetterOrDigit(c);
                    default:
                        return !char.IsControl(c);
                }
            }

            return false;
        }
    }
}
