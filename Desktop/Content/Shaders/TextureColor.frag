// Placeholder pixel shader: the texture tinted by the vertex colour.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D SpriteTexture;
varying vec4 v_color;
varying vec2 v_texcoord;

void main()
{
    gl_FragColor = texture2D(SpriteTexture, v_texcoord) * v_color;
}
