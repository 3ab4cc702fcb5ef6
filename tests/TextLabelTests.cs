using UnityEngine;
using Xunit;

namespace Tests {
    public class TextLabelTests {
        // Font size 10 and no spacing: each character is 6 px wide, lines 10 px high.
        static TextLabel Label(string text, int maxWidth) {
            Host.Reset();
            var label = new GameObject("Label").AddComponent<TextLabel>();
            label.FontSize = 10;
            label.MaxWidth = maxWidth;
            label.Text = text;
            label.Update();
            return label;
        }

        static string Drawn(TextLabel label) {
            return label.GetComponent<TextMesh>().text;
        }

        [Fact]
        public void WordsWrapToMaxWidth() {
            // "aaa bbb ccc" would be 66 px; 60 px holds "aaa bbb" (42 px).
            var label = Label("aaa bbb ccc ddd", 60);
            Assert.Equal("aaa bbb\nccc ddd", Drawn(label));
            Assert.Equal(new Vector2(42, 20), label.Size);

            // Exactly 10 characters fit in 60 px.
            Assert.Equal("aaaa bbbbb\ncc", Drawn(Label("aaaa bbbbb cc", 60)));
        }

        [Fact]
        public void LongWordsKeepTheirOwnLineAndBreaksAreKept() {
            var label = Label("a verylongword b\nc", 30);
            Assert.Equal("a\nverylongword\nb\nc", Drawn(label));
            Assert.Equal(new Vector2(72, 40), label.Size);
        }

        [Fact]
        public void NoMaxWidthMeansNoWrapping() {
            var label = Label("aaa bbb ccc ddd", 0);
            Assert.Equal("aaa bbb ccc ddd", Drawn(label));
            Assert.Equal(90f, label.Size.x);
        }
    }
}
