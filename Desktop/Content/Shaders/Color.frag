// Placeholder pixel shader for untextured shapes: the vertex colour.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

varying vec4 v_color;

void main()
{
    gl_FragColor = v_color;
}
