/*
 * Wraps one OpenGL EXT framebuffer with a depth-stencil renderbuffer and an array of same-sized
 * RGBA8 color textures, and moves images between those textures by drawing textured quads through
 * named effects. A caller binds the framebuffer with initForRendering, runs pingPong-style passes
 * that attach a target texture, clear it and draw a quad sampling a source texture, then calls
 * deinitAfterRendering to restore the previous viewport and draw buffer. The size-step passes
 * shrink an image stage by stage down to one pixel, whose red value is read back into
 * currentframeluminance. computeAdaptedLuminance blends that reading into newadaptation and
 * publishes it to the engine's render state manager. Static lists shared by all instances record
 * the framebuffer, renderbuffer and color texture handles made by the constructors and
 * attachTexture.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;
using ZenriRel.Base;

namespace ZenriRel.Graphics
{
    public class FrameBufferObject
    {
        /// <summary>
        /// Shared by all instances and null until the first constructor runs. Each entry pairs a
        /// framebuffer handle with the depth-stencil renderbuffer created for it.
        /// </summary>
        public static List<fboDepthBuffer> depthBuffers;
        /// <summary>
        /// Framebuffer handles from either constructor, in creation order.
        /// </summary>
        public static List<int> frameBufferObjects;
        /// <summary>
        /// Gets one entry per attachTexture call, pairing the framebuffer with the color texture
        /// made for it.
        /// </summary>
        public static List<textureFrameBufferObject> textureHandles;
        /// <summary>
        /// GL framebuffer name; bindFBO and attachTexture bind it, but the pass methods assume it
        /// is already bound.
        /// </summary>
        int mFboHandle;
        /// <summary>
        /// Renderbuffer with packed 24-bit depth and 8-bit stencil at mWidth x mHeight.
        /// </summary>
        int mDepthBuffer;
        int colorbuffer;
        List<int> mVelocityTextures;
        int curFrameVelTex;
        /// <summary>
        /// Pixel size used for every texture allocation, for the viewport in initForRendering and
        /// for the quad coordinates of each pass.
        /// </summary>
        int mWidth, mHeight;
        /// <summary>
        /// Keyed by the names that callers pass as what. Both constructors add exactly
        /// "rendertoscreen" and "saveluminance".
        /// </summary>
        Dictionary<string, Effect> mEffects = new Dictionary<string, Effect>();

        int mVertexVbo;
        int mTextureVbo;
        int mIndexVbo;
        int mNormalVbo;

        /// <summary>
        /// Color texture handles. targettex, sourcetex, placeoflum and texunit are indexes into
        /// this array, and targettex also offsets the color attachment point. The first constructor
        /// makes 4 of them; the second makes numtargets.
        /// </summary>
        public int[] textures;
        /// <summary>
        /// Handle of the texture most recently chosen as the render target.
        /// </summary>
        int currentTexture;

        /// <summary>
        /// Adapted value from the previous computeAdaptedLuminance call.
        /// </summary>
        float lastframeluminance;
        /// <summary>
        /// Red channel of pixel (0,0), read back by pingPong1Px or pingPong1PxNoResize. It is 0
        /// until one of them runs.
        /// </summary>
        float currentframeluminance;
        /// <summary>
        /// Running adapted luminance. The constructors start it at 0.5.
        /// </summary>
        float newadaptation;

        public int mColorBufferContent
        {
            get { return colorbuffer; }
        }

        /// <summary>
        /// Builds a framebuffer whose single renderbuffer serves as both depth and stencil, with
        /// four color textures. The order matters: the size fields must be set before attachTexture
        /// runs, and the effects are fetched from the engine singleton, which must already exist.
        /// </summary>
        public FrameBufferObject(int width, int height)
        {
            // The three static lists are created together, so checking one of them is enough.
            if (depthBuffers == null)
            {
                depthBuffers = new List<fboDepthBuffer>();
                frameBufferObjects = new List<int>();
                textureHandles = new List<textureFrameBufferObject>();
            }
            // The framebuffer is bound first so that the renderbuffer attachments below land on
            // it.
            Gl.glGenFramebuffersEXT(1, out mFboHandle);
            Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, mFboHandle);

            Gl.glGenRenderbuffersEXT(1, out mDepthBuffer);
            Gl.glBindRenderbufferEXT(Gl.GL_RENDERBUFFER_EXT, mDepthBuffer);
            // One packed depth-stencil buffer backs both attachment points, so it is attached
            // twice below.
            Gl.glRenderbufferStorageEXT(Gl.GL_RENDERBUFFER_EXT, Gl.GL_DEPTH24_STENCIL8_EXT, width, height);
            Gl.glFramebufferRenderbufferEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_DEPTH_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, mDepthBuffer);
            Gl.glFramebufferRenderbufferEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_STENCIL_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, mDepthBuffer);
            // These must be set before the attachTexture loop, which allocates each texture at
            // mWidth x mHeight. If they were still 0, the textures would have no storage.
            mWidth = width;
            mHeight = height;
            textures = new int[4];
            // Each attachTexture call attaches its texture to color attachment 0 and replaces the
            // one before it. After the loop, attachment 0 holds textures[3] and the framebuffer is
            // unbound.
            for (int i = 0; i < 4; i++)
            {
                textures[i] = attachTexture(i);
            }
            currentTexture = textures[0];
            // The dictionary keys, not the shader paths, are what the pass methods look up. Add
            // would throw on a repeated key, but each key is added only once per instance.
            mEffects.Add("rendertoscreen", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/fbo"));
            mEffects.Add("saveluminance", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/saveluminance"));
            // Records this instance's framebuffer and renderbuffer pair in the shared registry.
            fboDepthBuffer tmp = new fboDepthBuffer();
            tmp.depthBuffer = mDepthBuffer;
            tmp.fboHandle = mFboHandle;
            depthBuffers.Add(tmp);
            frameBufferObjects.Add(mFboHandle);
            checkFBOStatus();
            // This 0.5 becomes lastframeluminance on the first computeAdaptedLuminance call.
            newadaptation = 0.5f;
        }

        /// <summary>
        /// Same as the first constructor, except the renderbuffer is attached only at the depth
        /// point and the number of color textures is numtargets. numtargets must be at least 1,
        /// because textures[0] is read to set currentTexture.
        /// </summary>
        public FrameBufferObject(int width, int height, int numtargets)
        {
            if (depthBuffers == null)
            {
                depthBuffers = new List<fboDepthBuffer>();
                frameBufferObjects = new List<int>();
                textureHandles = new List<textureFrameBufferObject>();
            }
            Gl.glGenFramebuffersEXT(1, out mFboHandle);
            Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, mFboHandle);

            Gl.glGenRenderbuffersEXT(1, out mDepthBuffer);
            Gl.glBindRenderbufferEXT(Gl.GL_RENDERBUFFER_EXT, mDepthBuffer);
            Gl.glRenderbufferStorageEXT(Gl.GL_RENDERBUFFER_EXT, Gl.GL_DEPTH24_STENCIL8_EXT, width, height);

            Gl.glFramebufferRenderbufferEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_DEPTH_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, mDepthBuffer);
            mWidth = width;
            mHeight = height;
            textures = new int[numtargets];
            for (int i = 0; i < numtargets; i++)
            {
                textures[i] = attachTexture(i);
            }
            currentTexture = textures[0];
            mEffects.Add("rendertoscreen", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/fbo"));
            mEffects.Add("saveluminance", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/saveluminance"));
            fboDepthBuffer tmp = new fboDepthBuffer();
            tmp.depthBuffer = mDepthBuffer;
            tmp.fboHandle = mFboHandle;
            depthBuffers.Add(tmp);
            frameBufferObjects.Add(mFboHandle);
            checkFBOStatus();
            newadaptation = 0.5f;
        }

        /// <summary>
        /// Creates a depth-stencil texture at this object's size and attaches it at both the depth
        /// and stencil points of whatever framebuffer is bound, replacing the renderbuffer there.
        /// The handle is not added to any static list, and destroy deletes only the textures array,
        /// so the caller owns this texture.
        /// </summary>
        public int attachStencil()
        {
            int stenciltexture = 0;
            Gl.glGenTextures(1, out stenciltexture);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, stenciltexture);

            // Passing IntPtr.Zero allocates storage without uploading any pixel data.
            Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_DEPTH24_STENCIL8_EXT, mWidth, mHeight, 0, Gl.GL_DEPTH_STENCIL_EXT, Gl.GL_UNSIGNED_INT_24_8_EXT, IntPtr.Zero);
            // Nearest filtering and edge clamping keep depth and stencil values from being blended
            // or wrapped when sampled.
            Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
            Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
            Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP_TO_EDGE);
            Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP_TO_EDGE);
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_DEPTH_ATTACHMENT_EXT, Gl.GL_TEXTURE_2D, stenciltexture, 0);
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_STENCIL_ATTACHMENT_EXT, Gl.GL_TEXTURE_2D, stenciltexture, 0);
            checkFBOStatus();
            return stenciltexture;
        }

        /// <summary>
        /// Allocates an RGBA8 texture without data at the object's size and attaches it to color
        /// attachment 0 of this framebuffer. On return, the framebuffer and the GL_TEXTURE_2D
        /// binding are both unbound.
        /// </summary>
        public int attachTexture(int number)
        {
            int imagetexture;
            // Binding its own framebuffer here lets the method work whatever was bound before,
            // including during the constructor loop.
            Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, mFboHandle);
            Gl.glGenTextures(1, out imagetexture);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, imagetexture);
            Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA8, mWidth, mHeight, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, IntPtr.Zero);
            Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP_TO_EDGE);
            Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP_TO_EDGE);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);

            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT, Gl.GL_TEXTURE_2D, imagetexture, 0);
            checkFBOStatus();
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
            unbindFBO();
            // The registry entry is added only after the texture has been attached and checked.
            textureFrameBufferObject tmp = new textureFrameBufferObject();
            tmp.fboHandle = mFboHandle;
            tmp.imageHandle = imagetexture;
            textureHandles.Add(tmp);
            return imagetexture;
        }

        /// <summary>
        /// Makes textures[texunit] the render target at attachment 0 and selects it as the draw
        /// buffer. Because the index is read before any GL call, an out-of-range texunit throws
        /// before any state changes.
        /// </summary>
        public void bindFBO(int texunit)
        {
            currentTexture = textures[texunit];
            Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, mFboHandle);
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT,
                                                Gl.GL_TEXTURE_2D, textures[texunit], 0);
            // Reading the error flag clears it, so an error from earlier calls does not carry past
            // this point.
            int x = Gl.glGetError();
            Gl.glBindRenderbufferEXT(Gl.GL_RENDERBUFFER_EXT, mDepthBuffer);
            // Reattaching the renderbuffer at the depth point replaces any texture that
            // attachStencil put there.
            Gl.glFramebufferRenderbufferEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_DEPTH_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, mDepthBuffer);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT);
            // These parameters apply to whatever texture is bound to GL_TEXTURE_2D on the active
            // unit, and this method does not bind one.
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
        }

        public void unbindFBO()
        {
            Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, 0);
        }

        /// <summary>
        /// Must be paired with deinitAfterRendering, because glPushAttrib saves the color-buffer
        /// and viewport state on a stack that only the matching pop restores.
        /// </summary>
        public void initForRendering(int texunit)
        {
            // The bind comes before the push so that the pushed state is the caller's, and the
            // viewport set next covers the whole texture.
            bindFBO(texunit);
            Gl.glPushAttrib(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_VIEWPORT_BIT);
            Gl.glViewport(0, 0, mWidth, mHeight);
            checkFBOStatus();
        }

        /// <summary>
        /// The pop happens first so that the viewport and color state return to the caller's values
        /// before the framebuffer is released; the texture is detached while it is still bound.
        /// </summary>
        public void deinitAfterRendering()
        {
            Gl.glPopAttrib();
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT, Gl.GL_TEXTURE_2D, 0, 0);
            unbindFBO();
            // Once the framebuffer is unbound, drawing goes back to the window's back buffer.
            Gl.glDrawBuffer(Gl.GL_BACK);
            checkFBOStatus();
        }

        /// <summary>
        /// Draws textures[sourcetex] into the lower-left quarter of textures[targettex]. The target
        /// goes to color attachment targettex, so targettex must be below the number of color
        /// attachments the driver supports. Nothing binds the framebuffer here, so initForRendering
        /// must come first. For example, with a 1024x768 object the quad covers 256x192 pixels.
        /// </summary>
        public void pingPong4Size(int targettex, int sourcetex, string what)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            currentTexture = textures[targettex];

            int x = Gl.glGetError();
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);

            // With culling off, the quad is drawn whatever its winding. With depth writes off, it
            // leaves the depth buffer alone. Afterwards both are switched back on, not restored to
            // the caller's previous settings.
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();

            // The vertex positions below are given in the -1..1 range, which maps straight onto
            // the viewport only when the transforms are identity.
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            // what must name an effect held in mEffects. Otherwise eff stays null and the next
            // call throws. Only "rendertoscreen" and "saveluminance" are added in this class.
            mEffects.TryGetValue(what, out eff);

            eff.enableVertexProgram();
            int[] samplers;
            // The sampler array holds GL texture handles taken from textures, not the indexes
            // themselves.
            samplers = new int[1] { textures[sourcetex] };
            eff.enableFragmentProgram(samplers);

            // Texture coordinates are given in pixel units, 0..mWidth and 0..mHeight, not 0..1.
            // The corners run counterclockwise from the bottom left.
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2f(-1f, -1f);
            Gl.glTexCoord2i(mWidth, 0);
            Gl.glVertex2f(-0.5f, -1.0f);
            Gl.glTexCoord2i(mWidth, mHeight);
            Gl.glVertex2f(-0.5f, -0.5f);
            Gl.glTexCoord2i(0, mHeight);
            Gl.glVertex2f(-1f, -0.5f);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();

            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// Same quarter-size pass as the three-argument overload, but it binds two samplers in
        /// order: the source, then textures[placeoflum].
        /// </summary>
        public void pingPong4Size(int targettex, int sourcetex, string what, int placeoflum)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            currentTexture = textures[targettex];

            int x = Gl.glGetError();
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);

            eff.enableVertexProgram();
            int[] samplers;
            samplers = new int[2] { textures[sourcetex], textures[placeoflum] };
            eff.enableFragmentProgram(samplers);

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2f(-1f, -1f);
            Gl.glTexCoord2i(mWidth, 0);
            Gl.glVertex2f(-0.5f, -1.0f);
            Gl.glTexCoord2i(mWidth, mHeight);
            Gl.glVertex2f(-0.5f, -0.5f);
            Gl.glTexCoord2i(0, mHeight);
            Gl.glVertex2f(-1f, -0.5f);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();
            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// Like pingPong4Size, it writes the lower-left quarter, but its texture coordinates cover
        /// only mWidth/4 by mHeight/4, the quarter region an earlier quarter pass wrote. With
        /// 1024x768 the coordinates span 0..256 and 0..192. Integer division truncates, so a width
        /// of 1023 gives 255.
        /// </summary>
        public void pingPong4SizeNoResize(int targettex, int sourcetex, string what, int placeoflum)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);


            currentTexture = textures[targettex];

            int x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);

            eff.enableVertexProgram();
            int[] samplers;
            samplers = new int[2] { textures[sourcetex], textures[placeoflum] };
            eff.enableFragmentProgram(samplers);

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2f(-1f, -1f);
            Gl.glTexCoord2i(mWidth / 4, 0);
            Gl.glVertex2f(-0.5f, -1.0f);
            Gl.glTexCoord2i(mWidth / 4, mHeight / 4);
            Gl.glVertex2f(-0.5f, -0.5f);
            Gl.glTexCoord2i(0, mHeight / 4);
            Gl.glVertex2f(-1f, -0.5f);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();
            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// One-sampler form of the quarter-to-quarter pass, using only textures[sourcetex].
        /// </summary>
        public void pingPong4SizeNoResize(int targettex, int sourcetex, string what)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            currentTexture = textures[targettex];

            int x = Gl.glGetError();
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);


            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);

            eff.enableVertexProgram();
            int[] samplers;
            samplers = new int[1] { textures[sourcetex] };
            eff.enableFragmentProgram(samplers);

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2f(-1f, -1f);
            Gl.glTexCoord2i(mWidth / 4, 0);
            Gl.glVertex2f(-0.5f, -1.0f);
            Gl.glTexCoord2i(mWidth / 4, mHeight / 4);
            Gl.glVertex2f(-0.5f, -0.5f);
            Gl.glTexCoord2i(0, mHeight / 4);
            Gl.glVertex2f(-1f, -0.5f);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();
            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// Squeezes the quarter region written by the quarter passes (coordinates 0..mWidth/4 and
        /// 0..mHeight/4) into a 64x64 pixel block in the lower-left corner. The 16Px, 4Px and 1Px
        /// passes each read exactly the block the previous step writes, so calling them in that
        /// order reduces the image to one pixel.
        /// </summary>
        public void pingPong64Px(int targettex, int sourcetex, string what)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            currentTexture = textures[targettex];

            int x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);
            eff.enableVertexProgram();

            int[] samplers;
            samplers = new int[1] { textures[sourcetex] };
            eff.enableFragmentProgram(samplers);

            // The viewport maps 2 units to mWidth pixels, so a span of 128/mWidth units covers 64
            // pixels. For a width of 1024, endx is -1 + 0.125 = -0.875. Double arithmetic keeps
            // the ratio from being cut to 0 by integer division.
            float endx = (float)(-1.0 + (128.0 / mWidth));
            float endy = (float)(-1.0 + (128.0 / mHeight));

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2f(-1f, -1f);
            Gl.glTexCoord2i(mWidth / 4, 0);
            Gl.glVertex2f(endx, -1.0f);
            Gl.glTexCoord2i(mWidth / 4, mHeight / 4);
            Gl.glVertex2f(endx, endy);
            Gl.glTexCoord2i(0, mHeight / 4);
            Gl.glVertex2f(-1f, endy);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();
            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// Reads the 64x64 block at coordinates 0..64 and writes a 16x16 block. A span of 32/mWidth
        /// covers 16 pixels; for a width of 1024, endx is -0.96875.
        /// </summary>
        public void pingPong16Px(int targettex, int sourcetex, string what)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            currentTexture = textures[targettex];

            int x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);
            eff.enableVertexProgram();

            int[] samplers;
            samplers = new int[1] { textures[sourcetex] };
            eff.enableFragmentProgram(samplers);

            float endx = (float)(-1.0 + (32.0 / mWidth));
            float endy = (float)(-1.0 + (32.0 / mHeight));

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2f(-1f, -1f);
            Gl.glTexCoord2i(64, 0);
            Gl.glVertex2f(endx, -1.0f);
            Gl.glTexCoord2i(64, 64);
            Gl.glVertex2f(endx, endy);
            Gl.glTexCoord2i(0, 64);
            Gl.glVertex2f(-1f, endy);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();
            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// Reads the 16x16 block and writes a 4x4 block. A span of 8/mWidth covers 4 pixels.
        /// </summary>
        public void pingPong4Px(int targettex, int sourcetex, string what)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            currentTexture = textures[targettex];

            int x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);
            eff.enableVertexProgram();

            int[] samplers;
            samplers = new int[1] { textures[sourcetex] };
            eff.enableFragmentProgram(samplers);

            float endx = (float)(-1.0 + (8.0 / mWidth));
            float endy = (float)(-1.0 + (8.0 / mHeight));

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2f(-1f, -1f);
            Gl.glTexCoord2i(16, 0);
            Gl.glVertex2f(endx, -1.0f);
            Gl.glTexCoord2i(16, 16);
            Gl.glVertex2f(endx, endy);
            Gl.glTexCoord2i(0, 16);
            Gl.glVertex2f(-1f, endy);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();
            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// Reads the 4x4 block into the single pixel at (0,0), then reads that pixel back to the
        /// CPU. Only currentframeluminance changes here; computeAdaptedLuminance must run
        /// afterwards to fold it into the adapted value.
        /// </summary>
        public void pingPong1Px(int targettex, int sourcetex, string what)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            // Nearest filtering keeps the read-back pixel from being blended with its neighbours.
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);

            currentTexture = textures[targettex];

            int x = Gl.glGetError();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);
            eff.enableVertexProgram();

            int[] samplers;
            samplers = new int[1] { textures[sourcetex] };
            eff.enableFragmentProgram(samplers);

            // A span of 2/mWidth covers exactly one pixel. For a width of 1024, endx is about
            // -0.998.
            float endx = (float)(-1.0 + (2.0 / mWidth));
            float endy = (float)(-1.0 + (2.0 / mHeight));

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2f(-1f, -1f);
            Gl.glTexCoord2i(4, 0);
            Gl.glVertex2f(endx, -1.0f);
            Gl.glTexCoord2i(4, 4);
            Gl.glVertex2f(endx, endy);
            Gl.glTexCoord2i(0, 4);
            Gl.glVertex2f(-1f, endy);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();
            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            // Reading from the same attachment that was just drawn into returns this pass's
            // result.
            Gl.glReadBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);
            float[] pixels = new float[3];
            // Reading the RGBA8 red channel as GL_FLOAT gives a normalized value. A byte of 255
            // becomes 1.0 and 128 becomes about 0.502. Only pixels[0] is written for a 1x1 GL_RED
            // read.
            Gl.glReadPixels(0, 0, 1, 1, Gl.GL_RED, Gl.GL_FLOAT, pixels);
            currentframeluminance = pixels[0];
            checkFBOStatus();
        }

        /// <summary>
        /// Collapses a single source pixel, at coordinates 0..1, into pixel (0,0) and reads it
        /// back. It then publishes that reading straight to mAdaptedLumContent, skipping the
        /// gradual blend. newadaptation is left unchanged, so the next computeAdaptedLuminance call
        /// replaces the published value with the blended one.
        /// </summary>
        public void pingPong1PxNoResize(int targettex, int sourcetex, string what)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            currentTexture = textures[targettex];
            int x = Gl.glGetError();
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);
            eff.enableVertexProgram();

            int[] samplers;
            samplers = new int[1] { textures[sourcetex] };
            eff.enableFragmentProgram(samplers);

            float endx = (float)(-1.0 + (2.0 / mWidth));
            float endy = (float)(-1.0 + (2.0 / mHeight));
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2f(-1f, -1f);
            Gl.glTexCoord2i(1, 0);
            Gl.glVertex2f(endx, -1.0f);
            Gl.glTexCoord2i(1, 1);
            Gl.glVertex2f(endx, endy);
            Gl.glTexCoord2i(0, 1);
            Gl.glVertex2f(-1f, endy);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();
            Gl.glReadBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);
            float[] pixels = new float[3];
            Gl.glReadPixels(0, 0, 1, 1, Gl.GL_RED, Gl.GL_FLOAT, pixels);
            currentframeluminance = pixels[0];
            // The engine-wide adapted luminance jumps to this frame's measurement.
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.mAdaptedLumContent = currentframeluminance;
            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// Switches the render target to textures[targettex] and clears it, without drawing. The
        /// cleared target stays attached and selected as the draw buffer for whatever is drawn
        /// next.
        /// </summary>
        public void pingPong(int targettex, int sourcetex)
        {
            // The status is checked both before and after the attachment changes.
            checkFBOStatus();
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);
            checkFBOStatus();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            currentTexture = textures[targettex];

            int x = Gl.glGetError();
            checkFBOStatus();
        }

        /// <summary>
        /// Full-viewport pass: the quad spans -1..1 on both axes, and the texture coordinates cover
        /// the whole mWidth by mHeight source.
        /// </summary>
        public void pingPong(int targettex, int sourcetex, string what)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            currentTexture = textures[targettex];

            int x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);

            eff.enableVertexProgram();
            int[] samplers;
            samplers = new int[1] { textures[sourcetex] };
            eff.enableFragmentProgram(samplers);

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2f(-1f, -1f);
            Gl.glTexCoord2i(mWidth, 0);
            Gl.glVertex2f(1f, -1.0f);
            Gl.glTexCoord2i(mWidth, mHeight);
            Gl.glVertex2f(1f, 1f);
            Gl.glTexCoord2i(0, mHeight);
            Gl.glVertex2f(-1f, 1f);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();

            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// Full-viewport pass with two samplers, in order: textures[sourcetex], then
        /// textures[placeoflum].
        /// </summary>
        public void pingPong(int targettex, int sourcetex, string what, int placeoflum)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
            currentTexture = textures[targettex];

            int x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);

            eff.enableVertexProgram();
            int[] samplers;
            samplers = new int[2] { textures[sourcetex], textures[placeoflum] };
            eff.enableFragmentProgram(samplers);

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2f(-1f, -1f);
            Gl.glTexCoord2i(mWidth, 0);
            Gl.glVertex2f(1f, -1.0f);
            Gl.glTexCoord2i(mWidth, mHeight);
            Gl.glVertex2f(1f, 1f);
            Gl.glTexCoord2i(0, mHeight);
            Gl.glVertex2f(-1f, 1f);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();

            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// Draws a full-viewport quad with textures[0] and textures[1] as samplers into whatever
        /// framebuffer and draw buffer are current. It changes no attachment, so it needs at least
        /// two textures and is meant to run after deinitAfterRendering to reach the screen.
        /// </summary>
        public void renderFBO(string what)
        {
            int x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);

            eff.enableVertexProgram();
            int[] samplers;
            samplers = new int[2] { textures[0], textures[1] };
            eff.enableFragmentProgram(samplers);

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2i(-1, -1);
            Gl.glTexCoord2i(mWidth, 0);
            Gl.glVertex2i(1, -1);
            Gl.glTexCoord2i(mWidth, mHeight);
            Gl.glVertex2i(1, 1);
            Gl.glTexCoord2i(0, mHeight);
            Gl.glVertex2i(-1, 1);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();

            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// Full-viewport composite that binds three samplers in a fixed order: fullsize, bloom,
        /// then luminance. Each argument is an index into textures.
        /// </summary>
        public void renderHDRFBO(int fullsize, int bloom, int luminance, string what)
        {
            int x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue(what, out eff);

            eff.enableVertexProgram();
            int[] samplers;
            samplers = new int[3] { textures[fullsize], textures[bloom], textures[luminance] };
            eff.enableFragmentProgram(samplers);

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(0, 0);
            Gl.glVertex2i(-1, -1);
            Gl.glTexCoord2i(mWidth, 0);
            Gl.glVertex2i(1, -1);
            Gl.glTexCoord2i(mWidth, mHeight);
            Gl.glVertex2i(1, 1);
            Gl.glTexCoord2i(0, mHeight);
            Gl.glVertex2i(-1, 1);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();

            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
            checkFBOStatus();
        }

        /// <summary>
        /// Always uses the "saveluminance" effect and draws only the top-right pixel of the target.
        /// The target is not cleared first, unlike the pingPong passes, so every other pixel keeps
        /// its contents.
        /// </summary>
        public void saveLuminance(int targettex, int sourcetex)
        {
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + targettex,
                                                Gl.GL_TEXTURE_2D, textures[targettex], 0);
            Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + targettex);
            currentTexture = textures[targettex];

            int x = Gl.glGetError();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
            Effect eff;
            mEffects.TryGetValue("saveluminance", out eff);

            eff.enableVertexProgram();
            int[] samplers;
            samplers = new int[1] { textures[sourcetex] };
            eff.enableFragmentProgram(samplers);

            // -2/mWidth is one pixel's width in -1..1 units, so the quad spans from 1 + endx to 1.
            // For a width of 1024, that is 0.998 to 1.
            float endx = (float)(-2.0 / mWidth);
            float endy = (float)(-2.0 / mHeight);

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2i(mWidth - 1, mHeight - 1);
            Gl.glVertex2f(1 + endx, 1 + endy);
            Gl.glTexCoord2i(mWidth, mHeight);
            Gl.glVertex2f(1, 1 + endy);
            Gl.glTexCoord2i(mWidth, mHeight);
            Gl.glVertex2f(1, 1);
            Gl.glTexCoord2i(mWidth - 1, mHeight);
            Gl.glVertex2f(1 + endx, 1);
            Gl.glEnd();

            eff.disableVertexProgram();
            eff.disableFragmentProgram();

            x = Gl.glGetError();

            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
        }

        /// <summary>
        /// The framebuffer, the renderbuffer and the color textures are released here. Static
        /// registries still hold this instance's entries.
        /// </summary>
        public void destroy()
        {
            // After these calls the stored handles are stale, so no other method should run on
            // this instance.
            Gl.glDeleteFramebuffersEXT(1, ref mFboHandle);
            Gl.glDeleteRenderbuffersEXT(1, ref mDepthBuffer);
            // Deletes every entry in textures, whichever constructor sized the array.
            Gl.glDeleteTextures(textures.Length, textures);
        }

        /// <summary>
        /// Moves the adapted luminance toward the latest measured value at a rate that depends on
        /// frame time. Example: if adaptationtime is 1/60, then 60 * adaptationtime is 1 and the
        /// factor is 1 - 0.97 = 0.03. Going from 0.2 toward 0.8, the result is 0.2 + 0.6 * 0.03 =
        /// 0.218. If adaptationtime is 0, the factor is 0 and the value stays put. Larger steps
        /// approach a factor of 1, so the value never overshoots the measured luminance.
        /// </summary>
        public void computeAdaptedLuminance()
        {
            // Saves the previous adapted value before it is overwritten, so the blend starts from
            // last frame's result.
            lastframeluminance = newadaptation;
            // The timer value is divided by 1,000,000 before use. The exponent 60 * adaptationtime
            // therefore equals 1 when adaptationtime is 1/60.
            float adaptationtime = Singleton<EngineCore>.Instance.mTimerContent.getElapsedTime() / 1000000.0f;
            // If no read-back has happened yet, currentframeluminance is 0 and the value decays
            // from 0.5 toward 0. Math.Pow works in double, and the result is cast back to float.
            newadaptation = lastframeluminance + (currentframeluminance - lastframeluminance) * (float)(1.0 - System.Math.Pow(0.97f, 60f * adaptationtime));
            // Publishes the blended value, replacing anything pingPong1PxNoResize wrote there
            // earlier.
            Singleton<EngineCore>.Instance.mRenderStateManagerContent.mAdaptedLumContent = newadaptation;
        }

        /// <summary>
        /// Checks whichever framebuffer is currently bound to GL_FRAMEBUFFER_EXT, not necessarily
        /// this instance's. An incomplete status is logged as its numeric code and nothing is
        /// thrown, so the caller carries on.
        /// </summary>
        public static void checkFBOStatus()
        {
            int x = Gl.glCheckFramebufferStatusEXT(Gl.GL_FRAMEBUFFER_EXT);
            if (x != Gl.GL_FRAMEBUFFER_COMPLETE_EXT)
            {
                Singleton<EngineCore>.Instance.logger.printLine("FBO Error: " + x);
            }
        }
        
    }
}
