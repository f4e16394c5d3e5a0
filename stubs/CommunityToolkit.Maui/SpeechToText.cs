// Stand-in for CommunityToolkit.Maui's speech-to-text contract (package CommunityToolkit.Maui, not served here):
// the interface, its options, its result and the two event-argument classes the dictation wrapper uses.
// Recognition itself is the device's: an implementation is registered by the host.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace CommunityToolkit.Maui.Media
{
    public interface ISpeechToText
    {
        event EventHandler<SpeechToTextRecognitionResultUpdatedEventArgs> RecognitionResultUpdated;

        event EventHandler<SpeechToTextRecognitionResultCompletedEventArgs> RecognitionResultCompleted;

        Task StartListenAsync(SpeechToTextOptions options, CancellationToken cancellationToken = default);

        Task StopListenAsync(CancellationToken cancellationToken = default);

        Task<bool> RequestPermissions(CancellationToken cancellationToken = default);
    }

    public class SpeechToTextOptions
    {
        public required CultureInfo Culture { get; init; }

        public bool ShouldReportPartialResults { get; init; } = true;
    }

    public class SpeechToTextResult
    {
        public SpeechToTextResult(string? text)
        {
            Text = text;
        }

        public string? Text { get; }
    }

    public class SpeechToTextRecognitionResultUpdatedEventArgs : EventArgs
    {
        public SpeechToTextRecognitionResultUpdatedEventArgs(string recognitionResult)
        {
            RecognitionResult = recognitionResult;
        }

        public string RecognitionResult { get; }
    }

    public class SpeechToTextRecognitionResultCompletedEventArgs : EventArgs
    {
        public SpeechToTextRecognitionResultCompletedEventArgs(SpeechToTextResult recognitionResult)
        {
            RecognitionResult = recognitionResult;
        }

        public SpeechToTextResult RecognitionResult { get; }
    }
}
