// Replacement for the native "OpenEXR Loader.dll" that EXRImage calls (readExr): reads the
// file with the OpenEXR library and makes a half-float GL texture in the current context.
#include <GL/gl.h>
#include <GL/glext.h>
#include <ImfRgbaFile.h>
#include <ImfArray.h>
#include <exception>

// Reads the RGBA pixels of fileName into a new GL_TEXTURE_2D (texel (0,0) is the file's first
// row) and returns 0, its name and its size; returns 1 and makes no texture if the file can't be
// read. hDC and hRC are Windows handles for sharing a context and go unused here.
extern "C" int readExr(const char* fileName, int* glImageHandle, void* hDC, void* hRC, int* dimx, int* dimy)
{
    *glImageHandle = *dimx = *dimy = 0;
    try
    {
        Imf::RgbaInputFile file(fileName);
        Imath::Box2i dw = file.dataWindow();
        int width = dw.max.x - dw.min.x + 1;
        int height = dw.max.y - dw.min.y + 1;
        Imf::Array2D<Imf::Rgba> pixels(height, width);

        file.setFrameBuffer(&pixels[0][0] - dw.min.x - dw.min.y * width, 1, width);
        file.readPixels(dw.min.y, dw.max.y);

        GLuint texture;
        glGenTextures(1, &texture);
        glBindTexture(GL_TEXTURE_2D, texture);
        // One level only, so the texture is complete without mipmaps.
        glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_MIN_FILTER, GL_LINEAR);
        glTexImage2D(GL_TEXTURE_2D, 0, GL_RGBA16F_ARB, width, height, 0, GL_RGBA, GL_HALF_FLOAT_ARB, &pixels[0][0]);

        *glImageHandle = texture;
        *dimx = width;
        *dimy = height;
        return 0;
    }
    catch (const std::exception&)
    {
        return 1;
    }
}
