using System;
using System.Reactive.Subjects;

namespace ObsaVik
{
    /// <summary>
    /// Progress of the question image downloads made by RestService.GetQuestionImages: Max is the
    /// number of questions asked for, Current how many have been dealt with.
    /// </summary>
    public class ImagesService
    {
        readonly ISubject<Progress> _imageDownloadProgress = new BehaviorSubject<Progress>(new Progress());

        /// <summary>
        /// Not public, so App's CreatableTypes().EndingWith("Service") does not register one.
        /// </summary>
        ImagesService()
        {
        }

        public static ImagesService SharedImagesService { get; } = new ImagesService();

        public IObservable<Progress> ImageDownloadProgress
        {
            get { return _imageDownloadProgress; }
        }

        public void ReportImageDownloads(int current, int max)
        {
            _imageDownloadProgress.OnNext(new Progress { Current = current, Max = max });
        }
    }
}
