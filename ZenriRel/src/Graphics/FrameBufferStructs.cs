namespace ZenriRel.Graphics
{
    /// <summary>
    /// A depth/stencil renderbuffer and the framebuffer it is attached to.
    /// </summary>
    public struct fboDepthBuffer
    {
        public int depthBuffer;
        public int fboHandle;
    }

    /// <summary>
    /// A colour texture and the framebuffer it is attached to.
    /// </summary>
    public struct textureFrameBufferObject
    {
        public int fboHandle;
        public int imageHandle;
    }
}
