/*
 * Runs an HDR post-processing chain on one OpenGL framebuffer object. The framebuffer has a
 * depth-stencil renderbuffer and four half-float rectangle textures on colour attachments 0 to 3.
 * The constructor builds these and loads ten named shader effects. A frame then brackets its
 * passes with initForRendering and deinitAfterRendering, which bind the framebuffer and restore
 * viewport state. Between them, each pingPong method redirects drawing to one texture and draws a
 * quad that samples another through a named effect, shrinking the written area step by step down
 * to one pixel, whose red value pingPong1Px reads back to the CPU. computeAdaptedLuminance eases
 * the adapted luminance towards that reading, and renderHDRFBO combines full-size, bloom and
 * luminance textures in a final full-screen draw.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;
using ZenriRel.Base;
namespace ZenriRel.Graphics
{
public class HDRFrameBufferObject
{
	//array of depth buffer structs and frame buffer objects
	public static List<fboDepthBuffer> depthBuffers;
	/// <summary>
	/// Framebuffer handles, one appended per constructed instance, in construction order.
	/// </summary>
	public static List<int> frameBufferObjects;
	//list of all texture structs
	public static List<textureFrameBufferObject> textureHandles;
	
	/// <summary>
	/// mFboHandle is the framebuffer every pass renders into and mDepthBuffer its depth-stencil
	/// renderbuffer; both are created in the constructor and deleted by destroy.
	/// </summary>
	private int mFboHandle, mDepthBuffer, colorbuffer;
	private List<int> mVelocityTextures;
	private int curFrameVelTex;
	
	/// <summary>
	/// Full render size in pixels; it sizes every texture and the viewport, and rectangle-texture
	/// coordinates are given in texels up to these values.
	/// </summary>
	private int mWidth, mHeight;
	/// <summary>
	/// Effects looked up by the what argument of the drawing methods; the constructor fills it with
	/// ten fixed keys, each mapped to a loaded shader.
	/// </summary>
	private Dictionary<String, Effect> mEffects;
	//GBuffer vbo stuff if we are using gbuffers
	private int mVertexVbo, mTextureVbo, mIndexVbo, mNormalVbo;
	//textures we can access
	int[] textures;
	/// <summary>
	/// Handle of the texture most recently made the draw target by bindFBO or a pass method.
	/// </summary>
	int currentTexture;
	/// <summary>
	/// Eye-adaptation state: currentframeluminance is the value read back by the one-pixel pass,
	/// newadaptation the adapted value (starting at 0.5) and lastframeluminance the adapted value
	/// before the latest update.
	/// </summary>
	float lastframeluminance;
	float currentframeluminance;
	float newadaptation;
	/// <summary>
	/// width and height become the size of the renderbuffer and of each of the four textures, so
	/// they should match the image being processed.
	/// </summary>
	public HDRFrameBufferObject(int width, int height)
	{	
		mEffects = new Dictionary<string, Effect>();
		//we need a depth/stencil buffer
		if(depthBuffers==null)
		{
			// Only the first instance creates the lists; later instances append to the same ones.
			depthBuffers = new List<fboDepthBuffer>();
			frameBufferObjects = new List<int>();
			textureHandles = new List<textureFrameBufferObject>();
		}
		
		// The framebuffer stays bound from here, so the renderbuffer attaches to it and not to the
		// default framebuffer.
		Gl.glGenFramebuffersEXT(1, out mFboHandle);
		Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, mFboHandle);
		Gl.glGenRenderbuffersEXT(1, out mDepthBuffer);
		
		Gl.glBindRenderbufferEXT(Gl.GL_RENDERBUFFER_EXT, mDepthBuffer);
		// One packed store of 24-bit depth and 8-bit stencil serves both attachments below.
		Gl.glRenderbufferStorageEXT(Gl.GL_RENDERBUFFER_EXT, Gl.GL_DEPTH24_STENCIL8_EXT, width, height);
		
		Gl.glFramebufferRenderbufferEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_DEPTH_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, mDepthBuffer);
		Gl.glFramebufferRenderbufferEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_STENCIL_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, mDepthBuffer);
		
		// The size must be stored before the loop, because attachTexture sizes each texture from
		// mWidth and mHeight.
		mWidth = width;
		mHeight = height;
		//we create a texture where we will render to
		textures = new int[4];
		// Texture a goes to colour attachment a, so an index into textures is also the attachment
		// offset used by the pass methods.
		for(int a = 0; a < 4; a++)
			textures[a] = attachTexture(a);
		currentTexture = textures[0];
		// Add throws on a repeated key, so these ten keys must stay distinct; they are the strings
		// callers pass as what.
		mEffects.Add("downsample", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/downsample4x4"));
		mEffects.Add("toluminance", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/toluminance"));
		mEffects.Add("iterativeluminance", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/iterativeluminance"));
		mEffects.Add("finalluminance", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/finalluminance"));
		mEffects.Add("adaptluminance", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/adaptluminance"));
		mEffects.Add("brightpass", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/brightpass"));
		mEffects.Add("blur_horiz", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/blur_horiz"));
		mEffects.Add("blur_vert", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/blur_vert"));
		mEffects.Add("finalhdr", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/finalhdr"));
		mEffects.Add("saveluminance", Singleton<EngineCore>.Instance.effMgrContent.getValue("shader/saveluminance"));
		//store the structs:
		fboDepthBuffer depthBuf;
		depthBuf.depthBuffer= mDepthBuffer;
		depthBuf.fboHandle = mFboHandle;
		// fboDepthBuffer is a struct, so the filled local is added to the list as a copy.
		depthBuffers.Add(depthBuf);
		frameBufferObjects.Add(mFboHandle);
		checkFBOStatus();
		// Starting adapted luminance that computeAdaptedLuminance moves away from on its first
		// call.
		newadaptation = 0.5f;
	}
	public int mColorBufferContent
	{
		get{return colorbuffer;}
	}
	/// <summary>
	/// Replaces the depth and stencil attachments of whichever framebuffer is bound with a new
	/// full-size depth-stencil rectangle texture. It does not bind mFboHandle, so the caller binds
	/// it first, for example through bindFBO. The handle is not kept in this object; it goes only
	/// to the caller.
	/// </summary>
	public int attachStencil()
	{
		int stencilbuffer = 0;
		Gl.glGenTextures(1, out stencilbuffer);
		Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, stencilbuffer);
		Gl.glTexImage2D(Gl.GL_TEXTURE_RECTANGLE_ARB, 0, Gl.GL_DEPTH24_STENCIL8_EXT, mWidth, mHeight, 0, Gl.GL_DEPTH_STENCIL_EXT, Gl.GL_UNSIGNED_INT_24_8_EXT, System.IntPtr.Zero);
		// Nearest filtering returns the stored depth-stencil values as they are, without mixing
		// neighbours.
		Gl.glTexParameterf(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
		Gl.glTexParameterf(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
		Gl.glTexParameterf(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP_TO_EDGE);
		Gl.glTexParameterf(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP_TO_EDGE);
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_DEPTH_ATTACHMENT_EXT, Gl.GL_TEXTURE_RECTANGLE_ARB, stencilbuffer, 0);
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_STENCIL_ATTACHMENT_EXT, Gl.GL_TEXTURE_RECTANGLE_ARB, stencilbuffer, 0);
		checkFBOStatus();
		return stencilbuffer;
	}
	
	/// <summary>
	/// Creates a full-size float texture and attaches it to colour attachment number. It binds
	/// mFboHandle first, so it works whatever framebuffer was bound. number must be within the
	/// attachments the driver offers; the constructor uses 0 to 3.
	/// </summary>
	public int attachTexture(int number)
	{
		int textureout;
		Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, mFboHandle);
		Gl.glGenTextures(1, out textureout);
		Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, textureout);
		// A 16-bit float format keeps colour values above 1.0, which the luminance and bloom
		// passes depend on, and alpha, where the final pass reads the luminance. No data is
		// uploaded; the storage is only reserved.
		Gl.glTexImage2D(Gl.GL_TEXTURE_RECTANGLE_ARB, 0, Gl.GL_RGBA16F_ARB, mWidth, mHeight, 0, Gl.GL_RGBA, Gl.GL_HALF_FLOAT_ARB, System.IntPtr.Zero);
		// Clamping keeps samples at the edges from wrapping, and linear filtering lets the
		// downsampling passes average neighbouring texels.
		Gl.glTexParameterf(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP_TO_EDGE);
		Gl.glTexParameterf(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP_TO_EDGE);
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, (Gl.GL_COLOR_ATTACHMENT0_EXT+number), Gl.GL_TEXTURE_RECTANGLE_ARB, textureout, 0);
		checkFBOStatus();
		Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, 0);
		// The framebuffer is bound again above for every texture and unbound here, so the
		// constructor ends with framebuffer 0 bound.
		unbindFBO();
		// Record the framebuffer and texture handle in the shared static list.
		textureFrameBufferObject t;
		t.fboHandle = mFboHandle;
		t.imageHandle = textureout;
		textureHandles.Add(t);
		return textureout;
	}
	
	/// <summary>
	/// texunit is both the index into textures and the colour attachment offset, so it must be 0 to
	/// 3. The call re-attaches the texture the constructor put there and makes it the only draw
	/// buffer.
	/// </summary>
	public void bindFBO(int texunit)
	{
		currentTexture = textures[texunit];
		Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, mFboHandle);
		//we use one fbo for rendering to multiple textures, attach the texture
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT + texunit, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[texunit], 0);
		//and bind this texture as the draw buffer passed in
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT + texunit);
	}
	
	public void unbindFBO()
	{
		Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, 0);
	}
	
	/// <summary>
	/// Must be paired with deinitAfterRendering, which pops the attribute state pushed here; passes
	/// between the two draw with the viewport set to the full mWidth by mHeight.
	/// </summary>
	public void initForRendering(int texunit)
	{
		bindFBO(texunit);
		// Pushed after binding, so the pop in deinitAfterRendering brings back the caller's
		// viewport and colour-buffer state.
		Gl.glPushAttrib(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_VIEWPORT_BIT);
		Gl.glViewport(0, 0, mWidth, mHeight);
		checkFBOStatus();	
	}
	
	/// <summary>
	/// Pops before unbinding, the reverse of initForRendering, and leaves framebuffer 0 bound for
	/// drawing to the screen.
	/// </summary>
	public void deinitAfterRendering()
	{
		Gl.glPopAttrib();
		unbindFBO();
		checkFBOStatus();
	}
	
	/// <summary>
	/// Downsamples the whole source texture into the lower-left quarter-by-quarter region of the
	/// target. The quad spans -1 to -0.5 on both axes, a quarter of the viewport each way, while
	/// texel coordinates run to mWidth and mHeight. At 1024 by 768, all 1024 by 768 source texels
	/// land on 256 by 192 pixels. It does not bind the framebuffer, so it must run between
	/// initForRendering and deinitAfterRendering.
	/// </summary>
	public void pingPong4Size(int targettex, int sourcetex, String what)
	{
		// targettex and sourcetex index textures and should differ, since a texture cannot be read
		// and drawn to in the same draw.
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
		// Clearing wipes the whole target, so pixels outside the drawn quad end up at the clear
		// value.
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
		currentTexture = textures[targettex];
		// Discards any pending GL error, so later error checks do not pick up one raised before
		// this pass.
		Gl.glGetError();
		// These set filtering on whichever rectangle texture is bound to the active unit at this
		// point, not necessarily the target.
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		// what must be one of the keys added in the constructor; the effect found is used
		// directly.
		mEffects.TryGetValue(what, out effect);
		{
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[sourcetex]});
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2f(-1f,-1f);
				Gl.glTexCoord2i(mWidth,0);
				Gl.glVertex2f(-0.5f,-1f);
				Gl.glTexCoord2i(mWidth, mHeight);
				Gl.glVertex2f(-0.5f,-0.5f);
				Gl.glTexCoord2i(0, mHeight);
				Gl.glVertex2f(-1f,-0.5f);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			// Culling and depth writes are turned back on once the quad is drawn.
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
			checkFBOStatus();
		}
	}
	
	/// <summary>
	/// Same quarter-size downsample as the three-argument form, but the fragment program also
	/// receives textures[placeoflum] as a second input.
	/// </summary>
	public void pingPong4Size(int targettex, int sourcetex, String what, int placeoflum)
	{
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
		currentTexture = textures[targettex];
		Gl.glGetError();
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		mEffects.TryGetValue(what, out effect);
		{
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[sourcetex], textures[placeoflum]});
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2f(-1f,-1f);
				Gl.glTexCoord2i(mWidth,0);
				Gl.glVertex2f(-0.5f,-1f);
				Gl.glTexCoord2i(mWidth, mHeight);
				Gl.glVertex2f(-0.5f,-0.5f);
				Gl.glTexCoord2i(0, mHeight);
				Gl.glVertex2f(-1f,-0.5f);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
			checkFBOStatus();
		}
	}
	/// <summary>
	/// Works inside the quarter-size region only. It samples source texels 0 to mWidth/4 by 0 to
	/// mHeight/4 and writes the same lower-left quarter of the target, one texel per pixel. At 1024
	/// by 768 that is 256 by 192 texels onto 256 by 192 pixels, so a pass such as a blur can run at
	/// the reduced size pingPong4Size wrote. textures[placeoflum] is a second input.
	/// </summary>
	public void pingPong4SizeNoResize(int targettex, int sourcetex, String what, int placeoflum)
	{
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
		currentTexture = textures[targettex];
		Gl.glGetError();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		mEffects.TryGetValue(what, out effect);
		{
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[sourcetex], textures[placeoflum]});
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2f(-1f,-1f);
				// mWidth/4 is integer division, so a width not divisible by 4 drops the remainder;
				// 1023 gives 255.
				Gl.glTexCoord2i(mWidth/4,0);
				Gl.glVertex2f(-0.5f,-1f);
				Gl.glTexCoord2i(mWidth/4, mHeight/4);
				Gl.glVertex2f(-0.5f,-0.5f);
				Gl.glTexCoord2i(0, mHeight/4);
				Gl.glVertex2f(-1f,-0.5f);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
			
			checkFBOStatus();
		}
	}
	
	/// <summary>
	/// Same quarter-region pass as the four-argument form, with the source texture as the only
	/// input.
	/// </summary>
	public void pingPong4SizeNoResize(int targettex, int sourcetex, String what)
	{
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
		currentTexture = textures[targettex];
		Gl.glGetError();
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		mEffects.TryGetValue(what, out effect);
		{
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[sourcetex]});
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2f(-1f,-1f);
				Gl.glTexCoord2i(mWidth/4,0);
				Gl.glVertex2f(-0.5f,-1f);
				Gl.glTexCoord2i(mWidth/4, mHeight/4);
				Gl.glVertex2f(-0.5f,-0.5f);
				Gl.glTexCoord2i(0, mHeight/4);
				Gl.glVertex2f(-1f,-0.5f);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
			checkFBOStatus();
		}
	}
	
	/// <summary>
	/// Shrinks the quarter-size region to a 64 by 64 pixel square in the lower-left corner. A span
	/// of 2.0 in device coordinates covers mWidth pixels, so adding 128.0/mWidth to -1 moves 64
	/// pixels; with mWidth 1024, endx is -0.875. The whole source region of mWidth/4 by mHeight/4
	/// texels is sampled, so its aspect ratio is not kept.
	/// </summary>
	public void pingPong64Px(int targettex, int sourcetex, String what)
	{
		
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
		currentTexture = textures[targettex];
		Gl.glGetError();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		mEffects.TryGetValue(what, out effect);
		{	
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[sourcetex]});
			float endx = (float)((-1) + 128.0/mWidth);
			float endy = (float)(-1 + 128.0/mHeight);
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2f(-1f,-1f);
				Gl.glTexCoord2i(mWidth/4,0);
				Gl.glVertex2f(endx,-1f);
				Gl.glTexCoord2i(mWidth/4, mHeight/4);
				Gl.glVertex2f(endx,endy);
				Gl.glTexCoord2i(0, mHeight/4);
				Gl.glVertex2f(-1f,endy);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
	
			checkFBOStatus();
		}
	}
		
	/// <summary>
	/// Next reduction step: samples the 64 by 64 texel square written by pingPong64Px and writes a
	/// 16 by 16 pixel square, since 32.0/mWidth in device units is 16 pixels. Each output pixel
	/// covers four by four source texels.
	/// </summary>
	public void pingPong16Px(int targettex, int sourcetex, String what)
	{
		
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
		currentTexture = textures[targettex];
		Gl.glGetError();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		mEffects.TryGetValue(what, out effect);
		{	
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[sourcetex]});
			float endx = (float)((-1) + 32.0/mWidth);
			float endy = (float)(-1 + 32.0/mHeight);
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2f(-1f,-1f);
				Gl.glTexCoord2i(64,0);
				Gl.glVertex2f(endx,-1f);
				Gl.glTexCoord2i(64, 64);
				Gl.glVertex2f(endx,endy);
				Gl.glTexCoord2i(0, 64);
				Gl.glVertex2f(-1f,endy);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
	
			checkFBOStatus();
		}
		}
		
		/// <summary>
		/// Samples the 16 by 16 texel square and writes 4 by 4 pixels, 8.0/mWidth in device units
		/// being 4 pixels.
		/// </summary>
		public void pingPong4Px(int targettex, int sourcetex, String what)
		{
			
			Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
			Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
			currentTexture = textures[targettex];
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
			Effect effect;
			mEffects.TryGetValue(what, out effect);
			{	
				effect.enableVertexProgram();
				effect.enableFragmentProgram(new int[]{textures[sourcetex]});
				float endx = (float)((-1) + 8.0/mWidth);
				float endy = (float)(-1 + 8.0/mHeight);
				Gl.glBegin(Gl.GL_QUADS);
					Gl.glTexCoord2i(0,0);
					Gl.glVertex2f(-1f,-1f);
					Gl.glTexCoord2i(16,0);
					Gl.glVertex2f(endx,-1f);
					Gl.glTexCoord2i(16, 16);
					Gl.glVertex2f(endx,endy);
					Gl.glTexCoord2i(0, 16);
					Gl.glVertex2f(-1f,endy);
				Gl.glEnd();

				effect.disableVertexProgram();
				effect.disableFragmentProgram();
				Gl.glGetError();
				Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
				Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
		
				checkFBOStatus();
			}
		}
	
	/// <summary>
	/// Last reduction: samples the 4 by 4 texel square into a single lower-left pixel and reads
	/// that pixel back as currentframeluminance for computeAdaptedLuminance. The chain
	/// pingPong4Size, pingPong64Px, pingPong16Px, pingPong4Px, pingPong1Px must run in this order,
	/// with each step's target as the next step's source, since each step reads only the corner the
	/// previous one wrote.
	/// </summary>
	public void pingPong1Px(int targettex, int sourcetex, String what)
	{
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
		// As in the other passes, these act on whichever rectangle texture is bound; nearest
		// filtering returns texel values unmixed.
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
		currentTexture = textures[targettex];
		Gl.glGetError();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		mEffects.TryGetValue(what, out effect);
		{	
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[sourcetex]});
			float endx = (float)((-1) + 2.0/mWidth);
			float endy = (float)(-1 + 2.0/mHeight);
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2f(-1f,-1f);
				Gl.glTexCoord2i(4,0);
				Gl.glVertex2f(endx,-1f);
				Gl.glTexCoord2i(4, 4);
				Gl.glVertex2f(endx,endy);
				Gl.glTexCoord2i(0, 4);
				Gl.glVertex2f(-1f,endy);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
			
			//save the luminance
			Gl.glReadBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
			// A 1 by 1 red read writes one float, so only red[0] carries data.
			float[] red = new float[3];
			Gl.glReadPixels(0,0,1,1,Gl.GL_RED, Gl.GL_FLOAT, red);
			currentframeluminance = red[0];
			
			checkFBOStatus();
		}
	}
	
	/// <summary>
	/// Copies the single source texel at 0,0 into one pixel and reads it back. It then sets the
	/// render state manager's adapted luminance to that value directly, so no gradual adaptation
	/// takes place on this path.
	/// </summary>
	public void pingPong1PxNoResize(int targettex, int sourcetex, String what)
	{
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
		currentTexture = textures[targettex];
		Gl.glGetError();
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
		Gl.glTexParameteri(Gl.GL_TEXTURE_RECTANGLE_ARB, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		mEffects.TryGetValue(what, out effect);
		{	
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[sourcetex]});
			float endx = (float)((-1) + 2.0/mWidth);
			float endy = (float)(-1 + 2.0/mHeight);
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2f(-1f,-1f);
				Gl.glTexCoord2i(1,0);
				Gl.glVertex2f(endx,-1f);
				Gl.glTexCoord2i(1, 1);
				Gl.glVertex2f(endx,endy);
				Gl.glTexCoord2i(0, 1);
				Gl.glVertex2f(-1f,endy);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			//save the luminance
			Gl.glReadBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
			float[] red = new float[3];
			Gl.glReadPixels(0,0,1,1,Gl.GL_RED, Gl.GL_FLOAT, red);
			currentframeluminance = red[0];
			//use the current luminance as adapted luminance
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.mAdaptedLumContent = currentframeluminance;
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
	
			checkFBOStatus();
		}
	}
	
	/// <summary>
	/// Full-size pass: the quad spans the whole viewport and texel coordinates span the whole
	/// source, so each source texel maps to one target pixel.
	/// </summary>
	public void pingPong(int targettex, int sourcetex, String what)
	{
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
		currentTexture = textures[targettex];
		Gl.glGetError();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		mEffects.TryGetValue(what, out effect);
		{	
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[sourcetex]});
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2f(-1f,-1f);
				Gl.glTexCoord2i(mWidth,0);
				Gl.glVertex2f(1f,-1f);
				Gl.glTexCoord2i(mWidth, mHeight);
				Gl.glVertex2f(1f,1f);
				Gl.glTexCoord2i(0, mHeight);
				Gl.glVertex2f(-1f,1f);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
	
			checkFBOStatus();
		}
	}
	
	/// <summary>
	/// Full-size pass with textures[placeoflum] as a second input to the fragment program.
	/// </summary>
	public void pingPong(int targettex, int sourcetex, String what, int placeoflum)
	{
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.clearColorDepthStencilBuffer();
		currentTexture = textures[targettex];
		Gl.glGetError();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		mEffects.TryGetValue(what, out effect);
		{	
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[sourcetex], textures[placeoflum]});
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2f(-1f,-1f);
				Gl.glTexCoord2i(mWidth,0);
				Gl.glVertex2f(1f,-1f);
				Gl.glTexCoord2i(mWidth, mHeight);
				Gl.glVertex2f(1f,1f);
				Gl.glTexCoord2i(0, mHeight);
				Gl.glVertex2f(-1f,1f);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
	
			checkFBOStatus();
		}
	}
	
	/// <summary>
	/// Draws textures[1] over the full viewport into whatever framebuffer is bound, with no clear
	/// and no change of attachment; after deinitAfterRendering that is the screen.
	/// </summary>
	public void renderFBO(String what)
	{
		Gl.glGetError();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		mEffects.TryGetValue(what, out effect);
		{	
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[1]});
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2i(-1,-1);
				Gl.glTexCoord2i(mWidth,0);
				Gl.glVertex2i(1,-1);
				Gl.glTexCoord2i(mWidth, mHeight);
				Gl.glVertex2i(1,1);
				Gl.glTexCoord2i(0, mHeight);
				Gl.glVertex2i(-1,1);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
	
			checkFBOStatus();
		}
	}
	//texture[0] should be fullsize (2x) with alpha set to the luminance at alpha 0 and 1, texture[1] is bloom + adaptation
	public void renderHDRFBO(int fullsize, int bloom, int luminance, String what)
	{
		// Final composite into whatever framebuffer is bound; the three arguments index textures
		// and reach the fragment program in the order full-size image, bloom, luminance.
		Gl.glGetError();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		mEffects.TryGetValue(what, out effect);
		{	
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[fullsize], textures[bloom], textures[luminance]});
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2i(0,0);
				Gl.glVertex2i(-1,-1);
				Gl.glTexCoord2i(mWidth,0);
				Gl.glVertex2i(1,-1);
				Gl.glTexCoord2i(mWidth, mHeight);
				Gl.glVertex2i(1,1);
				Gl.glTexCoord2i(0, mHeight);
				Gl.glVertex2i(-1,1);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
	
			checkFBOStatus();
		}
	}
	//saves the luminance
	public void saveLuminance(int targettex, int sourcetex)
	{
		// Writes only one pixel, at the top-right corner of the target. There is no clear, so the
		// rest of the target keeps its content and the value is stored beside whatever image is
		// already there.
		Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT+targettex, Gl.GL_TEXTURE_RECTANGLE_ARB, textures[targettex], 0);
		Gl.glDrawBuffer(Gl.GL_COLOR_ATTACHMENT0_EXT+targettex);
		currentTexture = textures[targettex];
		Gl.glGetError();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableCulling();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.disableZWrite();
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.loadIdentities();
		Effect effect;
		// The effect here is fixed, where the other passes take its key as an argument.
		mEffects.TryGetValue("saveluminance", out effect);
		{	
			effect.enableVertexProgram();
			effect.enableFragmentProgram(new int[]{textures[sourcetex]});
			// endx and endy are minus one pixel, so the quad covers the top-right pixel and
			// samples the last texel row and column of the source.
			float endx = (float)(-2.0/mWidth);
			float endy = (float)(-2.0/mHeight);
			Gl.glBegin(Gl.GL_QUADS);
				// With mWidth 1024, -2.0/1024 is one pixel's width in device units, so the quad
				// runs across x pixel 1023 only.
				Gl.glTexCoord2i(mWidth-1,mHeight-1);
				Gl.glVertex2f(1f+endx,1f+endy);
				Gl.glTexCoord2i(mWidth,mHeight);
				Gl.glVertex2f(1f,1f+endy);
				Gl.glTexCoord2i(mWidth, mHeight);
				Gl.glVertex2f(1f,1);
				Gl.glTexCoord2i(mWidth-1, mHeight);
				Gl.glVertex2f(1f+endx,1f);
			Gl.glEnd();

			effect.disableVertexProgram();
			effect.disableFragmentProgram();
			Gl.glGetError();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableBackfaceCulling();
			Singleton<EngineCore>.Instance.mRenderStateManagerContent.enableZWrite();
		}
	}
	/// <summary>
	/// Must run while the owning GL context is current; afterwards the handles are invalid and the
	/// instance should not be used again.
	/// </summary>
	public void destroy()
	{
		// This deletes the framebuffer, the renderbuffer and the textures. The static lists keep
		// their entries.
		Gl.glDeleteFramebuffersEXT(1, ref mFboHandle);
		Gl.glDeleteRenderbuffersEXT(1, ref mDepthBuffer);
		Gl.glDeleteTextures(textures.Length, textures);
	}
	//adaptation = adaptation + (current - adaptation) * (1-0.97f^(FrameTime*60))
	public void computeAdaptedLuminance()
	{
		// The previous adapted value becomes the base of this step.
		lastframeluminance = newadaptation;
		// The elapsed time divided by 1,000,000 is the FrameTime of the formula above.
		float adaptationtime = Singleton<EngineCore>.Instance.mTimerContent.getElapsedTime()/1000000f;
		// Example: at FrameTime 1/60, the power 60*FrameTime is 1 and the factor is 1 - 0.97 =
		// 0.03, so moving from 0.5 towards a reading of 1.0 gives 0.5 + 0.5 * 0.03 = 0.515. A
		// FrameTime of 0 leaves the value unchanged, and long frames push the factor towards 1.
		// The reading comes from pingPong1Px, which must run first in the frame.
		newadaptation = lastframeluminance + ((currentframeluminance - lastframeluminance) * (float)(1.00f - System.Math.Pow(0.97f, 60*adaptationtime)));
		// Published to the render state manager, the same field pingPong1PxNoResize writes.
		Singleton<EngineCore>.Instance.mRenderStateManagerContent.mAdaptedLumContent = newadaptation;
	}
	/// <summary>
	/// Checks whichever framebuffer is bound at the call; an incomplete one is only logged with its
	/// numeric status and nothing is thrown, so drawing continues.
	/// </summary>
	public static void checkFBOStatus()
	{
		int status;
		status = Gl.glCheckFramebufferStatusEXT(Gl.GL_FRAMEBUFFER_EXT);
		if(status != Gl.GL_FRAMEBUFFER_COMPLETE_EXT)
		Singleton<EngineCore>.Instance.logger.printLine("FBO Error: "+status);
	}
	
}
}
