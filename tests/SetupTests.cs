/*
 * Drives the Setup dialog as Main creates it. Its members are private, so the tests reach them by
 * reflection. The shortcut step needs Windows' COM and gets no test.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class SetupTests
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    static readonly Type SetupType = Assembly.Load("Setup").GetType("Setup");
    readonly Form setup = (Form)Activator.CreateInstance(SetupType, true);
    T Field<T>(string name) => (T)SetupType.GetField(name, Private).GetValue(setup);
    void Install(string dir)
    {
        Field<TextBox>("path").Text = dir;
        SetupType.GetMethod("Install", Private).Invoke(setup, new object[] { null, EventArgs.Empty });
    }

    [Fact]
    public void DefaultFolderIsUnderLocalApplicationDataWithoutDrive()
    {
        Assert.False(Directory.Exists(@"D:\"));
        Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PixelDorn"), Field<TextBox>("path").Text);
    }

    [Fact]
    public void InstallUnpacksEveryPayloadFileIntoNewNestedFolder()
    {
        string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/payload"));
        string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), dir = Path.Combine(root, "Games", "PixelDorn");
        Install(dir);
        string[] files = Directory.GetFiles(stub, "*", SearchOption.AllDirectories);
        Assert.Equal(2, files.Length);
        foreach (string file in files)
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(dir, file.Substring(stub.Length + 1))));
        Directory.Delete(root, true);
    }

    [Fact]
    public void BareDriveRootIsRefusedAndControlsUnlock()
    {
        Install(Path.GetPathRoot(Environment.CurrentDirectory));
        Assert.Equal("Установка не завершена: Выбери отдельную папку игры.", Field<Label>("status").Text);
        Assert.True(Field<TextBox>("path").Enabled);
        Assert.True(Field<Button>("install").Enabled);
    }
}
