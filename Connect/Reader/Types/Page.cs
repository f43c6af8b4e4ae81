/*
 * Pairs a page number with a texture that is set once its load completes.
 */
using UniRx;
using UnityEngine;

namespace Connect.Reader.Types
{
    public struct Page
    {
        public ReactiveProperty<Texture2D> Texture;
        public int PageNumber;
    }
}
