// The page that MainWindow opens, in jsdom, with a window.external that records the calls ToJs gets.
const test = require("node:test");
const assert = require("node:assert");
const path = require("node:path");
const { JSDOM } = require("jsdom");

async function openPage() {
  const calls = [];
  const dom = await JSDOM.fromFile(path.join(__dirname, "../../src/plugins/IxlarelLoginClass.html"), {
    runScripts: "dangerously",
    beforeParse(window) {
      window.external = {
        OnWebCall: (command) => calls.push(["OnWebCall", command]),
        onContentInvalidate: (screenMode) => calls.push(["onContentInvalidate", screenMode]),
      };
    },
  });
  return { window: dom.window, calls };
}

test("the movie's calls go on to window.external", async () => {
  const { window, calls } = await openPage();
  window.OnWebCall("onShareMode");
  window.onContentInvalidate("SCREEN_DOUBLE_LEFT");
  assert.deepStrictEqual(calls, [["OnWebCall", "onShareMode"], ["onContentInvalidate", "SCREEN_DOUBLE_LEFT"]]);
});

test("MainWindow's calls throw nothing without a movie and go on to the movie's functions", async () => {
  const { window } = await openPage();
  window.setScreenParams("1920*1080", null);
  window.onChangeScreenMode();
  window.onQuitShare("quit");

  const movie = window.document.getElementById("IxlarelLoginClass");
  const got = [];
  for (const name of ["setScreenParams", "onChangeScreenMode", "onQuitShare"]) {
    movie[name] = (...args) => got.push([name, ...args]);
  }
  window.setScreenParams("1920*1080", "1280*1024");
  window.onChangeScreenMode();
  window.onQuitShare("quit");
  assert.deepStrictEqual(got, [
    ["setScreenParams", "1920*1080", "1280*1024"],
    ["onChangeScreenMode"],
    ["onQuitShare", "quit"],
  ]);
});
