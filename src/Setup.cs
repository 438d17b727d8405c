/*
 * Unpacks the zip archive embedded in this executable into a user-chosen folder and then creates
 * desktop and Start menu shortcuts to PixelDorn.exe in that folder. The constructor builds a fixed
 * dialog with a path box, a button and a status label, and the button's Install handler does all
 * the work on the UI thread. Any exception stops the install, shows its message and unlocks the
 * controls so the user can retry. After success, the same button is rewired to close the window.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.IO.Compression;

class Setup : Form
{
    readonly TextBox path = new TextBox();
    readonly Button install = new Button();
    readonly Label status = new Label();
    Setup()
    {
        Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
        Text = "PixelDorn — установка альфы"; ClientSize = new Size(600, 360);
        StartPosition = FormStartPosition.CenterScreen; FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false;
        BackColor = Color.FromArgb(15,25,29); ForeColor = Color.Ivory; Font = new Font("Segoe UI", 10);
        Controls.Add(new Label { Text = "PIXELDORN", Font = new Font("Segoe UI", 27, FontStyle.Bold), AutoSize = true, Location = new Point(30, 30) });
        Controls.Add(new Label { Text = "Альфа 0.7.3 · Живой остров · Windows 10/11 x64\nБесплатная одиночная игра.", AutoSize = true, Location = new Point(33, 100) });
        Controls.Add(new Label { Text = "Папка игры", AutoSize = true, Location = new Point(33, 166) });
        // The default is D:\PixelDorn\Client when a D: drive exists, and otherwise a PixelDorn
        // folder under the local application data folder.
        path.Text = Directory.Exists(@"D:\") ? @"D:\PixelDorn\Client" : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PixelDorn");
        path.SetBounds(33, 193, 530, 30); Controls.Add(path);
        install.Text = "Установить"; install.SetBounds(390, 255, 173, 42); install.Click += Install; Controls.Add(install);
        status.SetBounds(33, 250, 340, 70); status.Text = "Будут созданы ярлыки на рабочем столе и в меню «Пуск».";
        Controls.Add(status);
    }
    void Install(object sender, EventArgs args)
    {
        // Both controls stay disabled during the install because DoEvents below could otherwise
        // let a second click start another install.
        install.Enabled = false;
        path.Enabled = false;
        // A failure at any step lands in the catch below, which restores both controls; files
        // already extracted are left in place.
        try
        {
            string dir = Path.GetFullPath(path.Text);
            // GetFullPath resolves relative input first, so a bare drive root such as C:\ is
            // refused rather than filled with game files.
            if (dir == Path.GetPathRoot(dir)) throw new InvalidOperationException("Выбери отдельную папку игры.");
            Directory.CreateDirectory(dir);
            status.Text = "Копируем файлы игры…"; Application.DoEvents();
            using (Stream payload = Assembly.GetExecutingAssembly().GetManifestResourceStream("PixelDorn.Payload.zip"))
            using (var archive = new ZipArchive(payload, ZipArchiveMode.Read))
                foreach (var entry in archive.Entries)
                {
                    // For example, with dir C:\Games\PD, the entry ../x.dll resolves to
                    // C:\Games\x.dll and fails the prefix test against C:\Games\PD\. The trailing
                    // separator also stops a sibling such as C:\Games\PDX from passing.
                    string destination = Path.GetFullPath(Path.Combine(dir, entry.FullName));
                    if (!destination.StartsWith(dir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                        throw new InvalidDataException("Неверный путь в архиве.");
                    // Directory entries end in a slash and so have an empty Name.
                    if (entry.Name == "") Directory.CreateDirectory(destination);
                    else { Directory.CreateDirectory(Path.GetDirectoryName(destination)); using (var input = entry.Open()) using (var output = File.Create(destination)) input.CopyTo(output); }
                }
            string target = Path.Combine(dir, "PixelDorn.exe");
            foreach (string folder in new[] { Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), Environment.GetFolderPath(Environment.SpecialFolder.Programs) })
            {
                // A new WScript.Shell COM object is late-bound through dynamic on each pass, and
                // its shortcut is written by Save.
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                dynamic link = shell.CreateShortcut(Path.Combine(folder, "PixelDorn.lnk"));
                link.TargetPath = target; link.WorkingDirectory = dir; link.IconLocation = target + ",0"; link.Description = "PixelDorn"; link.Save();
            }
            status.Text = "Установка завершена. Открой PixelDorn через ярлык.\nДля удаления: удали папку игры и её ярлыки.";
            install.Text = "Готово"; install.Click -= Install; install.Click += (_, __) => Close(); install.Enabled = true;
        }
        catch (Exception error) { status.Text = "Установка не завершена: " + error.Message; install.Enabled = true; path.Enabled = true; }
    }
    /// <summary>
    /// The UI thread must be single-threaded apartment for Windows Forms and for the COM shell
    /// object used in Install.
    /// </summary>
    [STAThread]
    static void Main() { Application.EnableVisualStyles(); Application.SetCompatibleTextRenderingDefault(false); Application.Run(new Setup()); }
}
