// Stand-in for Emgu.CV.Dnn: the network is handed on to ONNX Runtime, which loads the model file
// and computes its outputs.
using System;
using System.Drawing;
using System.Linq;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace Emgu.CV.Dnn
{
    public static class DnnInvoke
    {
        public static Net ReadNetFromONNX(string onnxFile)
        {
            return new Net(new InferenceSession(onnxFile));
        }

        /// <summary>
        /// A Mat of floats laid out 1 x channels x height x width, each pixel times scaleFactor;
        /// the image is resized to size first where it differs.
        /// </summary>
        public static Mat BlobFromImage(Mat image, double scaleFactor, Size size)
        {
            Mat source = image;
            if (size.Width != image.Width || size.Height != image.Height)
            {
                source = new Mat();
                CvInvoke.Resize(image, source, size);
            }
            int channels = source.Channels, plane = source.Rows * source.Cols;
            var values = new float[channels * plane];
            for (int c = 0; c < channels; c++)
            {
                for (int i = 0; i < plane; i++)
                {
                    values[c * plane + i] = (float)(source.Pixels[i * channels + c] * scaleFactor);
                }
            }
            var blob = new Mat();
            blob.SetFloats(values, new[] { 1, channels, source.Rows, source.Cols });
            return blob;
        }
    }

    public class Net : IDisposable
    {
        private InferenceSession _session;
        private Mat _input;

        internal Net(InferenceSession session)
        {
            _session = session;
        }

        public bool Empty => _session == null;

        public void SetInput(Mat blob)
        {
            _input = blob;
        }

        /// <summary>Runs the network on the input and gives its first output as a Mat of floats.</summary>
        public Mat Forward()
        {
            string inputName = _session.InputMetadata.Keys.First();
            var tensor = new DenseTensor<float>(_input.Floats, _input.Shape);
            using (var results = _session.Run(new[] { NamedOnnxValue.CreateFromTensor(inputName, tensor) }))
            {
                float[] scores = results.First().AsEnumerable<float>().ToArray();
                var output = new Mat();
                output.SetFloats(scores, new[] { 1, scores.Length });
                return output;
            }
        }

        public void Dispose()
        {
            _session?.Dispose();
            _session = null;
        }
    }
}
