/*
 * Turns stored readables into page textures. Every entity the repository publishes is built into a
 * view model that becomes the active model. GetRenderedPage returns a page whose texture loads
 * from a PNG in the readable's folder. The first time a page is asked for, it renders that PNG
 * from a PDF page and caches it, and it also starts rendering a page further ahead.
 */
using System;
using System.IO;
using UniRx;
using Zenject;
using UnityEngine;
using Paroxe.PdfRenderer;
using Connect.GUISupport;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using Entity = Connect.Persistence.Entities;
using Model = Connect.Reader.ViewModels;

namespace Connect.Reader.Internal
{
    internal class ReaderController
    {
        [Inject] readonly ReadableRepository ReadableRepository;
        [Inject] readonly Model.Readable.Builder ReadableBuilder;

        public GUISupport.ViewModelSelector<Model.Readable> ActiveModel { get; } = new GUISupport.ViewModelSelector<Model.Readable>();

        [Inject] void Init()
        {
            // Each newly published readable replaces whatever model was active before.
            ReadableRepository.Readables.Subscribe(entity => ActiveModel.Value = ReadableBuilder.Build(entity));
        }

        public Types.Page GetRenderedPage(Entity.Readable entity, int numPage)
        {
            // This is subscribed with no handler only to render and cache page numPage + 2 in
            // advance. The view model asks for pages right-1 and right, so for right page 3 it
            // asks for pages 2 and 3, and pages 4 and 5 are prefetched, which is the spread shown
            // after turning forward.
            GetRenderedPageURL(entity, numPage + 2).Subscribe();

            return new Types.Page
            {
                Texture = GetRenderedPageURL(entity, numPage)
                            .Then(TextureUtils.LoadFromURL)
                            .ToReactiveProperty(),
                PageNumber = numPage
            };
        }

        IObservable<URL> GetRenderedPageURL(Entity.Readable entity, int numPage)
        {
            string folderPath = UnityBridge.Storage.PersistentFilePath($"Reader/{entity.ID}");
            string filePath = $"{folderPath}/{numPage}.png";

            // A page that was rendered earlier is served from its cached PNG, named by page
            // number.
            if (File.Exists(filePath))
                return Observable.Return(filePath.ToURL());

            int numPdfFile = 0;
            int numPageInPdf = 0;

            // A binder keeps every page in file 0, with page n at zero-based index n-1. Other
            // types keep one page per file, at index numPage + 1. For page 3, a binder reads file
            // 0 at index 2, and any other type reads file 4 at index 0.
            if (entity.Type == Entity.Readable.ReadableType.Binder)
            {
                numPdfFile = 0;
                numPageInPdf = numPage - 1;
            }
            else
            {
                numPdfFile = numPage + 1;
                numPageInPdf = 0;
            }

            return ReadableRepository.LoadPdfFile(entity, numPdfFile)
                .Do(x =>
                {
                    // The document and page are disposed as soon as the PNG bytes are written.
                    using (PDFDocument document = new PDFDocument(x))
                    {
                        using (PDFPage page = document.GetPage(numPageInPdf))
                        {
                            File.WriteAllBytes(filePath, document.Renderer.RenderPageToByteArray(page));
                        }
                    }
                })
                .Select(f => filePath.ToURL());
        }
    }
}
