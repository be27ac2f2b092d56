// Stand-in for SAPI 5 text to speech (SpeechLib.SpVoice and its voice tokens): the voices are
// espeak-ng's, and Speak has espeak-ng write the speech as a numbered WAV file in the speech folder
// of the records folder (see Records.cs), logging the file, voice and text in speech.log.
namespace SpeechLib
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using StandIns;

    public enum SpeechVoiceSpeakFlags
    {
        SVSFDefault = 0,
        SVSFlagsAsync = 1,
    }

    /// <summary>
    /// A voice; Id is the espeak-ng voice name.
    /// </summary>
    public class SpObjectToken
    {
        internal SpObjectToken(string id) { Id = id; }

        public string Id { get; }
    }

    internal class SpObjectTokens : ISpeechObjectTokens
    {
        internal readonly List<SpObjectToken> tokens = new List<SpObjectToken>();

        public SpObjectToken Item(int Index) { return tokens[Index]; }

        public IEnumerator GetEnumerator() { return tokens.GetEnumerator(); }
    }

    public class SpVoice
    {
        public SpObjectToken Voice { get; set; }

        /// <summary>
        /// The voices of the user's language, as espeak-ng orders them, else those of English,
        /// espeak-ng's default; the attribute filters are not read.
        /// </summary>
        public ISpeechObjectTokens GetVoices(string RequiredAttributes, string OptionalAttributes)
        {
            SpObjectTokens voices = Voices(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            return voices.tokens.Count > 0 ? voices : Voices("en");
        }

        private static SpObjectTokens Voices(string language)
        {
            SpObjectTokens voices = new SpObjectTokens();
            Process espeak = Start("--voices=" + language, false);
            espeak.StandardOutput.ReadLine();
            string line;
            while ((line = espeak.StandardOutput.ReadLine()) != null)
            {
                string[] columns = line.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (columns.Length > 1) voices.tokens.Add(new SpObjectToken(columns[1]));
            }
            espeak.WaitForExit();
            return voices;
        }

        /// <summary>
        /// Returns the number of the WAV file; with SVSFlagsAsync it returns while espeak-ng speaks.
        /// </summary>
        public int Speak(string Text, SpeechVoiceSpeakFlags Flags)
        {
            string folder = Path.Combine(Records.Folder, "speech");
            int number;
            string wav;
            lock (typeof(SpVoice))
            {
                // The file is made here, so that the next number is taken even while espeak-ng runs.
                Directory.CreateDirectory(folder);
                number = Directory.GetFiles(folder, "*.wav").Length + 1;
                wav = Path.Combine(folder, number + ".wav");
                File.WriteAllBytes(wav, new byte[0]);
                Records.Add("speech.log", number + ".wav " + (Voice == null ? "default" : Voice.Id) + " " + Text);
            }
            Process espeak = Start((Voice == null ? "" : "-v " + Voice.Id + " ") + "-w \"" + wav + "\" --stdin", true);
            using (StreamWriter input = new StreamWriter(espeak.StandardInput.BaseStream, new UTF8Encoding(false)))
                input.Write(Text);
            if ((Flags & SpeechVoiceSpeakFlags.SVSFlagsAsync) == 0) espeak.WaitForExit();
            return number;
        }

        private static Process Start(string arguments, bool input)
        {
            ProcessStartInfo start = new ProcessStartInfo("espeak-ng", arguments);
            start.UseShellExecute = false;
            start.RedirectStandardInput = input;
            start.RedirectStandardOutput = !input;
            return Process.Start(start);
        }
    }
}
