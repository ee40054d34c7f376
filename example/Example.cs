using System;
using System.Collections.Generic;
using Tao.FreeGlut;
using Tao.OpenGl;
using ZenriRel.Base;
using ZenriRel.Graphics;
using ZenriRel.Math;
using InfoVis.Tree;

/// <summary>
/// Example: shows a tree file with bundled links in a freeglut window and picks nodes with the
/// left mouse button. The window and its GL context are the host program's part; everything else
/// goes through ZenriRel and InfoVisTree.
/// Usage: mono Example.exe [treefile] [radial|treemap]
/// </summary>
public static class Example
{
    private static TreeLayout layout;
    private static OpenGLCamera camera;
    // kept in fields so the collector does not take them while freeglut holds them
    private static Glut.DisplayCallback displayCallback = display;
    private static Glut.MouseCallback mouseCallback = mouse;

    public static void Main(string[] args)
    {
        Settings settings = new SettingsFile().readSettings();

        Glut.glutInit();
        Glut.glutInitDisplayMode(Glut.GLUT_RGBA | Glut.GLUT_DEPTH | Glut.GLUT_DOUBLE);
        Glut.glutInitWindowSize(settings.width, settings.height);
        Glut.glutCreateWindow("InfoVisTree example");
        EngineCore.Instance.loadAllExtensions();

        Tree tree = Tree.loadFromFile(args.Length > 0 ? args[0] : "sample.tree");
        tree.enumerateLevels();
        if (args.Length > 1 && args[1] == "treemap")
            layout = new TreeMapLayout(ref tree, settings.width, settings.height);
        else
            layout = new RadialTreeLayout(ref tree);
        layout.computeLayout();
        layout.generateAdjacencyControlPoints();
        layout.updateBoundlingStrength(0.8f, true, true);
        layout.generateTreeList();

        // look at the layout's centre from far enough to see all of it
        camera = new OpenGLCamera(settings.width, settings.height, false);
        camera.mCamPosContent = new Vector3(0, 0, -2.5f * extent(tree.mRootNodeContent) - 1);

        Glut.glutDisplayFunc(displayCallback);
        Glut.glutMouseFunc(mouseCallback);
        Glut.glutMainLoop();
    }

    // the largest distance of a node from the origin in x or y
    private static float extent(TreeNode node)
    {
        float e = System.Math.Max(System.Math.Abs(node.mPositionContent.x), System.Math.Abs(node.mPositionContent.y));
        foreach (KeyValuePair<int, TreeNode> kvp in node.mSubNodesContent)
            e = System.Math.Max(e, extent(kvp.Value));
        return e;
    }

    private static void display()
    {
        Gl.glClearColor(1, 1, 1, 1);
        Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
        camera.setView();
        camera.setCamera();
        layout.draw(true);
        Glut.glutSwapBuffers();
    }

    // a left click unprojects the mouse into a ray, prints the node it hits and selects it
    private static void mouse(int button, int state, int x, int y)
    {
        if (button != Glut.GLUT_LEFT_BUTTON || state != Glut.GLUT_DOWN)
            return;
        double[] model = new double[16], proj = new double[16];
        int[] viewport = new int[4];
        Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, model);
        Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, proj);
        Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);
        Vector3 near = unProject(x, viewport[3] - 1 - y, 0, model, proj, viewport);
        Vector3 far = unProject(x, viewport[3] - 1 - y, 1, model, proj, viewport);
        Console.WriteLine(layout.rayPick(near, far));
        layout.setSelectedNode(layout.select(near, far));
        Glut.glutPostRedisplay();
    }

    private static Vector3 unProject(double x, double y, double z, double[] model, double[] proj, int[] viewport)
    {
        double ox, oy, oz;
        Glu.gluUnProject(x, y, z, model, proj, viewport, out ox, out oy, out oz);
        return new Vector3((float)ox, (float)oy, (float)oz);
    }
}
