/*
 * Replaces the strings "sauce" with "source" and "histry" with "history" in .ini files under the
 * program folder's data and text directories and in each subdirectory of storage; the constructor
 * runs this once.
 */
using System;
using System.Windows.Forms;

class MyForm : Form {
	public MyForm() {
		add();
	}
	void add() {
		string dirpath;
		dirpath = Program.folder+@"\data";
		string[] files;
		files = System.IO.Directory.GetFiles(dirpath,"*.ini");
		foreach (var file in files) {
			string text;
			text = SetFile.load(file,"Shift_JIS");
			// Replace is case-sensitive and also matches inside longer words; a second run changes
			// nothing further.
			text = text.Replace("sauce","source");
			text = text.Replace("histry","history");
			SetFile.sSave(file,text);
		}
		dirpath = Program.folder+@"\text";
		files = System.IO.Directory.GetFiles(dirpath,"*.ini");
		foreach (var file in files) {
			string text;
			text = SetFile.load(file,"Shift_JIS");
			text = text.Replace("sauce","source");
			text = text.Replace("histry","history");
			SetFile.sSave(file,text);
		}
		dirpath = Program.folder+@"\storage";
		// Only subdirectories one level down are scanned, so .ini files directly in storage, or
		// nested deeper, are skipped.
		string[] stoDirectories = System.IO.Directory.GetDirectories(dirpath);
		foreach (var stoDirectory in stoDirectories) {
			files = System.IO.Directory.GetFiles(stoDirectory,"*.ini");
			foreach (var file in files) {
				string text;
				text = SetFile.load(file,"Shift_JIS");
				text = text.Replace("sauce","source");
				text = text.Replace("histry","history");
				SetFile.sSave(file,text);
			}
		}
	}
}
