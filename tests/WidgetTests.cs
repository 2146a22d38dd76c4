using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

public class WidgetTests {
    static string Type(TMP_InputValidator validator, string typed) {
        string text = "";
        int pos = 0;
        foreach (char ch in typed) {
            char accepted = validator.Validate(ref text, ref pos, ch);
            if (accepted != '\0' && text.Length < pos) text += accepted;
        }
        return text;
    }

    [Fact]
    public void PhoneValidatorFormatsTypedDigits() {
        Assert.Equal("(123) 456-7890", Type(ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>(), "1234567890"));
    }

    [Fact]
    public void ScramblerTurnsOneTextIntoAnotherOverTime() {
        Game.Load(Scenes.Board);
        string shown = "abc";
        Game.Get<BoardGame>().Scramble("abc", "hello world", 1f, s => shown = s);
        Engine.Run(30);
        Assert.NotEqual("hello world", shown);
        Engine.Run(60);
        Assert.Equal("hello world", shown);
        Game.Get<BoardGame>().Scramble("hello world", "hi", 0.5f, s => shown = s);
        Engine.Run(60);
        Assert.Equal("hi", shown);
    }

    [Fact]
    public void SaveTextureToFileWritesAScaledPngAndRefusesOtherTextures() {
        Game.Load(Scenes.Board);
        var tex = new Texture2D(4, 4);
        tex.SetPixel(0, 0, Color.red);
        string path = Path.Combine(Game.DataDir, "shot");
        bool? ok = null;
        G3Utils.SaveTextureToFile(tex, path, 2, 2, SaveTextureFileFormat.PNG, asynchronous: false, done: b => ok = b);
        Assert.True(ok);
        var bytes = File.ReadAllBytes(path + ".PNG");
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes[..4]);
        ok = null;
        G3Utils.SaveTextureToFile(new Texture(), path + "2", 2, 2, done: b => ok = b);
        Assert.False(ok);
        Assert.False(File.Exists(path + "2.PNG"));
    }

    [Fact]
    public void AlertPopupShowsItsMessageThenRemovesItself() {
        Game.Load(Scenes.Board);
        Game.Get<TopLevelGameManager>().StartAppearPopup(100, 200, "title", "hello", 1f);
        var popup = Object.FindObjectOfType<AlertPopupScript>();
        Assert.Equal("hello", popup.message.text);
        Assert.Equal(new Vector3(100, 200, 1), popup.transform.position);
        Engine.Run(70);
        Assert.True(popup == null);
        Game.NoExceptions();
    }
}
