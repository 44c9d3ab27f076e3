using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ContentGen
{
    /// <summary>
    /// One effect of the manifest: its parameters and its techniques, each pass naming a vertex
    /// and a pixel shader file (GLSL).
    /// </summary>
    public class EffectDesc
    {
        public string Asset;
        public readonly List<(string Name, string Type)> Parameters = new List<(string, string)>();
        public readonly List<(string Name, List<(string Name, string Vertex, string Pixel)> Passes)> Techniques =
            new List<(string, List<(string, string, string)>)>();
    }

    /// <summary>
    /// Writes an effect in MonoGame's compiled form for OpenGL (MGFX version 10, profile 0, the
    /// shaders kept as GLSL text) inside an XNB, as MonoGame's Effect reader reads it.
    /// The GLSL follows a few conventions the writer reads back out of it:
    /// vertex inputs are named a_position0, a_color1, a_texcoord3 ... (usage and index);
    /// each "uniform sampler2D X;" samples the texture parameter X, taking texture slots in order;
    /// each "uniform vec4 X[n];" is a constant buffer holding parameter X alone (a matrix as its
    /// four columns); "uniform vec4 posFixup;" is set by MonoGame itself.
    /// </summary>
    public static class EffectWriter
    {
        private const int MgfxSignature = 0x5846474D;
        private const byte MgfxVersion = 10;
        private const byte OpenGLProfile = 0;

        private static readonly Regex AttributeRegex = new Regex(@"attribute\s+\w+\s+(a_(position|color|texcoord)(\d+))\s*;");
        private static readonly Regex SamplerRegex = new Regex(@"uniform\s+sampler2D\s+(\w+)\s*;");
        private static readonly Regex BufferRegex = new Regex(@"uniform\s+vec4\s+(\w+)\s*\[\s*(\d+)\s*\]\s*;");

        private class ShaderDesc
        {
            public bool IsVertex;
            public string Code;
            public List<(string Name, int Parameter)> Samplers = new List<(string, int)>();
            public List<int> Buffers = new List<int>();
            public List<(string Name, byte Usage, byte Index)> Attributes = new List<(string, byte, byte)>();
        }

        private class BufferDesc
        {
            public string Name;
            public int Size;
            public int Parameter;
        }

        public static void Write(EffectDesc effect, string shaderDir, string path)
        {
            var parameterIndex = new Dictionary<string, int>();
            for (var i = 0; i < effect.Parameters.Count; i++)
                parameterIndex[effect.Parameters[i].Name] = i;

            var buffers = new List<BufferDesc>();
            var shaders = new List<ShaderDesc>();
            var shaderIndex = new Dictionary<string, int>();

            int GetShader(string file, bool isVertex)
            {
                if (shaderIndex.TryGetValue(file, out var index))
                    return index;

                // MonoGame links one GL program per distinct shader text and reads the attribute
                // locations into the shader object that linked it only; naming the effect makes
                // each effect's shaders distinct, so every effect's shaders get their locations.
                var code = $"// {effect.Asset}: {file}\n" + File.ReadAllText(Path.Combine(shaderDir, file));
                var shader = new ShaderDesc { IsVertex = isVertex, Code = code };

                foreach (Match m in AttributeRegex.Matches(code))
                {
                    var usage = m.Groups[2].Value switch
                    {
                        "position" => (byte)0,
                        "color" => (byte)1,
                        _ => (byte)2
                    };
                    shader.Attributes.Add((m.Groups[1].Value, usage, byte.Parse(m.Groups[3].Value)));
                }

                foreach (Match m in SamplerRegex.Matches(code))
                    shader.Samplers.Add((m.Groups[1].Value, Lookup(effect, parameterIndex, m.Groups[1].Value)));

                foreach (Match m in BufferRegex.Matches(code))
                {
                    var name = m.Groups[1].Value;
                    var buffer = buffers.FindIndex(b => b.Name == name);
                    if (buffer < 0)
                    {
                        buffers.Add(new BufferDesc
                        {
                            Name = name,
                            Size = int.Parse(m.Groups[2].Value) * 16,
                            Parameter = Lookup(effect, parameterIndex, name)
                        });
                        buffer = buffers.Count - 1;
                    }
                    shader.Buffers.Add(buffer);
                }

                shaders.Add(shader);
                shaderIndex[file] = shaders.Count - 1;
                return shaders.Count - 1;
            }

            var techniques = effect.Techniques
                .Select(t => (t.Name, Passes: t.Passes
                    .Select(p => (p.Name, Vertex: GetShader(p.Vertex, true), Pixel: GetShader(p.Pixel, false)))
                    .ToList()))
                .ToList();

            using var body = new MemoryStream();
            using (var w = new BinaryWriter(body, Encoding.UTF8, true))
            {
                w.Write(buffers.Count);
                foreach (var buffer in buffers)
                {
                    w.Write(buffer.Name);
                    w.Write((short)buffer.Size);
                    w.Write(1);
                    w.Write(buffer.Parameter);
                    w.Write((ushort)0);
                }

                w.Write(shaders.Count);
                foreach (var shader in shaders)
                {
                    w.Write(shader.IsVertex);
                    var code = Encoding.ASCII.GetBytes(shader.Code);
                    w.Write(code.Length);
                    w.Write(code);

                    w.Write((byte)shader.Samplers.Count);
                    for (var slot = 0; slot < shader.Samplers.Count; slot++)
                    {
                        w.Write((byte)0); // Sampler2D
                        w.Write((byte)slot);
                        w.Write((byte)slot);
                        w.Write(false); // no sampler state of its own
                        w.Write(shader.Samplers[slot].Name);
                        w.Write((byte)shader.Samplers[slot].Parameter);
                    }

                    w.Write((byte)shader.Buffers.Count);
                    foreach (var buffer in shader.Buffers)
                        w.Write((byte)buffer);

                    w.Write((byte)shader.Attributes.Count);
                    foreach (var attribute in shader.Attributes)
                    {
                        w.Write(attribute.Name);
                        w.Write(attribute.Usage);
                        w.Write(attribute.Index);
                        w.Write((short)0);
                    }
                }

                w.Write(effect.Parameters.Count);
                foreach (var (name, type) in effect.Parameters)
                    WriteParameter(w, name, type);

                w.Write(techniques.Count);
                foreach (var technique in techniques)
                {
                    w.Write(technique.Name);
                    w.Write(0); // annotations
                    w.Write(technique.Passes.Count);
                    foreach (var pass in technique.Passes)
                    {
                        w.Write(pass.Name);
                        w.Write(0); // annotations
                        w.Write(pass.Vertex);
                        w.Write(pass.Pixel);
                        w.Write(false); // blend state
                        w.Write(false); // depth-stencil state
                        w.Write(false); // rasterizer state
                    }
                }

                w.Write(MgfxSignature);
            }

            var bodyBytes = body.ToArray();

            using var mgfx = new MemoryStream();
            using (var w = new BinaryWriter(mgfx, Encoding.UTF8, true))
            {
                w.Write(MgfxSignature);
                w.Write(MgfxVersion);
                w.Write(OpenGLProfile);
                // MonoGame caches effects by this key, so each effect needs its own.
                w.Write(Hash(Encoding.UTF8.GetBytes(effect.Asset), bodyBytes));
                w.Write(bodyBytes);
            }

            var mgfxBytes = mgfx.ToArray();
            Xnb.Write(path, new[] { Xnb.EffectReader }, w =>
            {
                w.Write(mgfxBytes.Length);
                w.Write(mgfxBytes);
            });
        }

        private static int Lookup(EffectDesc effect, Dictionary<string, int> parameterIndex, string name)
        {
            if (!parameterIndex.TryGetValue(name, out var index))
                throw new InvalidDataException($"{effect.Asset}: a shader uses {name}, which is not a parameter of the effect.");
            return index;
        }

        /// <summary>
        /// Class, type, name, semantic, annotations, rows, columns, no elements, no members, then
        /// the initial value (zeros) for bool, int and float parameters.
        /// </summary>
        private static void WriteParameter(BinaryWriter w, string name, string type)
        {
            var (parameterClass, parameterType, rows, columns) = type switch
            {
                "bool" => (0, 1, 1, 1),
                "float" => (0, 3, 1, 1),
                "float2" => (1, 3, 1, 2),
                "float3" => (1, 3, 1, 3),
                "float4" => (1, 3, 1, 4),
                "matrix" => (2, 3, 4, 4),
                "texture" => (3, 7, 0, 0),
                _ => throw new InvalidDataException($"Unknown parameter type {type} of {name}.")
            };

            w.Write((byte)parameterClass);
            w.Write((byte)parameterType);
            w.Write(name);
            w.Write("");
            w.Write(0);
            w.Write((byte)rows);
            w.Write((byte)columns);
            w.Write(0);
            w.Write(0);
            if (parameterType != 7)
            {
                for (var i = 0; i < rows * columns; i++)
                    w.Write(0f);
            }
        }

        /// <summary>
        /// FNV-1a over the given byte arrays.
        /// </summary>
        private static int Hash(params byte[][] parts)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var part in parts)
                {
                    foreach (var b in part)
                        hash = (hash ^ b) * 16777619;
                }
                return hash;
            }
        }
    }
}
