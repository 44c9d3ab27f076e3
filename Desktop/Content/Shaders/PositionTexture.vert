// Placeholder vertex shader for layouts without colour: transforms by Projection, colour white.
#ifdef GL_ES
precision highp float;
precision mediump int;
#endif

uniform vec4 Projection[4];
uniform vec4 posFixup;
attribute vec4 a_position0;
attribute vec4 a_texcoord0;
varying vec4 v_color;
varying vec2 v_texcoord;

void main()
{
    // Only x and y are a position: some vertex layouts carry flags in z.
    vec4 position = vec4(a_position0.xy, 0.0, 1.0);
    gl_Position = vec4(dot(position, Projection[0]), dot(position, Projection[1]),
                       dot(position, Projection[2]), dot(position, Projection[3]));
    v_color = vec4(1.0);
    v_texcoord = a_texcoord0.xy;
    // As MonoGame's own shaders do: flip Y while drawing into a render target, then map
    // depth from 0..1 to -1..1.
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
