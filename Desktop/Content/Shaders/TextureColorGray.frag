// Placeholder pixel shader for the grayscale passes: the tinted texture's luminance.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D SpriteTexture;
varying vec4 v_color;
varying vec2 v_texcoord;

void main()
{
    vec4 color = texture2D(SpriteTexture, v_texcoord) * v_color;
    float gray = dot(color.rgb, vec3(0.299, 0.587, 0.114));
    gl_FragColor = vec4(gray, gray, gray, color.a);
}
